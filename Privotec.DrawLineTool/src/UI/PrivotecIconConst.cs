/*
 * An Image that shows a drawing chosen by resource key, set as a dynamic resource reference on
 * Source, and sized by an IconSizePattern. Every pattern except Adaptive sets width and height to
 * the same value from PrivotecIcon.SizePatternDictionary. Adaptive sets both to NaN so layout
 * decides the size. Both constructors apply the Control pattern, so a new icon starts at that
 * size.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    public class PrivotecIconConst : Image
    {
        /// <summary>
        /// Written only by the ResourceKey setter. After SetDrawing, the getter still returns the
        /// earlier key.
        /// </summary>
        string resourcekey;
        public PrivotecIconConst()
        {
            // Runs the setter so Width and Height are set right away, not just the field.
            this.SizePattern = IconSizePattern.Control;
        }

        public string ResourceKey
        {
            get
            {
                return resourcekey;
            }
            set
            {
                this.resourcekey = value;
                this.SetResourceReference(Image.SourceProperty, this.resourcekey);
            }
        }

        public PrivotecIconConst(string drawing_resource_key) : this()
        {
            this.SetDrawing(drawing_resource_key);
            // The chained constructor has already applied Control, so this applies the same size a
            // second time.
            this.SizePattern = IconSizePattern.Control;
        }

        /// <summary>
        /// 设置显示的Drawing
        /// </summary>
        public void SetDrawing(string drawing_resource_key)
        {
            this.SetResourceReference(Image.SourceProperty, drawing_resource_key);
        }

        /// <summary>
        /// The field's initial value sizes nothing; only the setter writes Width and Height.
        /// </summary>
        IconSizePattern _SizePattern = IconSizePattern.Control;
        /// <summary>
        /// 设置并获取SizePattern的大小模式
        /// </summary>
        public IconSizePattern SizePattern
        {
            get
            {
                return _SizePattern;
            }

            set
            {
                // Adaptive sets no fixed size, and NaN lets layout decide; every other pattern
                // must have an entry in PrivotecIcon.SizePatternDictionary or the lookup fails.
                if (value != IconSizePattern.Adaptive)
                {
                    double size = PrivotecIcon.SizePatternDictionary[value];
                    // The same value is used for both dimensions, so a fixed-pattern icon is
                    // always square.
                    this.Width = size;
                    this.Height = size;
                }
                else
                {
                    this.Width = double.NaN;
                    this.Height = double.NaN;
                }
                // Stored after the size is applied, so if the dictionary lookup throws, the
                // previous pattern is kept.
                _SizePattern = value;
            }
        }
    }
}
