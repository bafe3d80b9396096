/*
 * Code-behind for a user control that shows one icon inside a bordered box. The checked, hover and
 * disabled flags, the border thickness and corner radius, and the brushes for the normal, hover
 * and disabled states and for the icon are registered as dependency properties. Styles, bindings
 * or XAML can set them, and the code here only stores them without reading them. Icon size and
 * geometry are plain properties instead, and their setters push each value straight into the
 * MainIcon element that InitializeComponent creates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 简单SVG按钮
    /// </summary>
    public partial class SimpleSvgButton : UserControl
    {
        /// <summary>
        /// Mirror fields for the plain icon properties below. They start at 0 or null and only
        /// record the last value set, not MainIcon's current state.
        /// </summary>
        private int _iconWith;
        private int _iconHeight;
        private Geometry _mainIconGeometry;
        private string _mainIconGeometryKey;


        public SimpleSvgButton()
        {
            InitializeComponent();
        }

        #region  Class Properties

        //True:点击时按钮状态切换
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(SimpleSvgButton), new PropertyMetadata(false));
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue, because WPF bindings, styles and
        /// XAML set the dependency property directly and skip this accessor; logic added here would
        /// not run for them.
        /// </summary>
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        //鼠标悬浮是否更改效果
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
          DependencyProperty.Register(nameof(IsEnableHoverChange), typeof(bool), typeof(SimpleSvgButton), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Defaults to true. This FrameworkPropertyMetadata carries no options, so it behaves like
        /// the PropertyMetadata used by the other properties.
        /// </summary>
        public bool IsEnableHoverChange
        {
            get => (bool)GetValue(IsEnableHoverChangeProperty);
            set => SetValue(IsEnableHoverChangeProperty, value);
        }

        //被禁用
        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register(nameof(Disabled), typeof(bool), typeof(SimpleSvgButton), new PropertyMetadata(false));
        /// <summary>
        /// A flag of its own, separate from the inherited IsEnabled; nothing in this class changes
        /// IsEnabled when it is set.
        /// </summary>
        public bool Disabled
        {
            get => (bool)GetValue(DisabledProperty);
            set => SetValue(DisabledProperty, value);
        }

        //背景框厚度
        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register(nameof(MainBorderThickness), typeof(Thickness), typeof(SimpleSvgButton), new PropertyMetadata(new Thickness(0)));
        /// <summary>
        /// The default thickness of 0 leaves the border line invisible until a thickness is given.
        /// </summary>
        public Thickness MainBorderThickness
        {
            get => (Thickness)GetValue(MainBorderThicknessProperty);
            set => SetValue(MainBorderThicknessProperty, value);
        }

        //背景框圆角
        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
           DependencyProperty.Register(nameof(MainBorderCornerRadius), typeof(CornerRadius), typeof(SimpleSvgButton), new PropertyMetadata(new CornerRadius(1)));
        public CornerRadius MainBorderCornerRadius
        {
            get => (CornerRadius)GetValue(MainBorderCornerRadiusProperty);
            set => SetValue(MainBorderCornerRadiusProperty, value);
        }

        //背景框边框颜色
        public static readonly DependencyProperty MainBorderBrushProperty =
           DependencyProperty.Register(nameof(MainBorderBrush), typeof(Brush), typeof(SimpleSvgButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        /// <summary>
        /// Default brushes are read from Theme.Brushes once, when the type's static fields
        /// initialise, and every instance shares them as fixed metadata defaults. Unlike the
        /// SetResourceReference helpers, they don't follow a later replacement of that theme entry.
        /// </summary>
        public Brush MainBorderBrush
        {
            get => (Brush)GetValue(MainBorderBrushProperty);
            set => SetValue(MainBorderBrushProperty, value);
        }

        //背景框背景色
        public static readonly DependencyProperty MainBorderBackgroudProperty =
           DependencyProperty.Register(nameof(MainBorderBackgroud), typeof(Brush), typeof(SimpleSvgButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        public Brush MainBorderBackgroud
        {
            get => (Brush)GetValue(MainBorderBackgroudProperty);
            set => SetValue(MainBorderBackgroudProperty, value);
        }

        //鼠标悬浮效果：边框背景颜色
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
           DependencyProperty.Register(nameof(MainBorderHoverBackgroud), typeof(Brush), typeof(SimpleSvgButton), new PropertyMetadata(Theme.Brushes[BrushKeys.T2]));
        public Brush MainBorderHoverBackgroud
        {
            get => (Brush)GetValue(MainBorderHoverBackgroudProperty);
            set => SetValue(MainBorderHoverBackgroudProperty, value);
        }

        //禁用效果：边框背景颜色
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
           DependencyProperty.Register(nameof(MainBorderDisabledBackgroud), typeof(Brush), typeof(SimpleSvgButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderDisabledBackgroud
        {
            get => (Brush)GetValue(MainBorderDisabledBackgroudProperty);
            set => SetValue(MainBorderDisabledBackgroudProperty, value);
        }

        //鼠标悬浮效果：边框线颜色
        public static readonly DependencyProperty MainBorderHoverBrushProperty =
          DependencyProperty.Register(nameof(MainBorderHoverBrush), typeof(Brush), typeof(SimpleSvgButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public Brush MainBorderHoverBrush
        {
            get => (Brush)GetValue(MainBorderHoverBrushProperty);
            set => SetValue(MainBorderHoverBrushProperty, value);
        }

        //图标颜色
        public static readonly DependencyProperty IconFillProperty =
           DependencyProperty.Register(nameof(IconFill), typeof(Brush), typeof(SimpleSvgButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Gray8]));
        public Brush IconFill
        {
            get => (Brush)GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        //图标 鼠标悬浮效果颜色
        public static readonly DependencyProperty IconHoverFillProperty =
           DependencyProperty.Register(nameof(IconHoverFill), typeof(Brush), typeof(SimpleSvgButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Gray9]));
        public Brush IconHoverFill
        {
            get => (Brush)GetValue(IconHoverFillProperty);
            set => SetValue(IconHoverFillProperty, value);
        }

        //图标宽
        public int IconWidth
        {
            // Returns the mirror field, so it reads 0 until assigned even if MainIcon already has
            // a width.
            get => _iconWith;
            set
            {
                _iconWith = value;
                // MainIcon is created by InitializeComponent in the constructor, so this setter
                // works at any point after construction, including from object initializers.
                this.MainIcon.Width = value;
            }
        }
        //图标高
        public int IconHeight
        {
            get => _iconHeight;
            set
            {
                _iconHeight = value;
                this.MainIcon.Height = value;
            }
        }

        //主Icon路径几何图形
        public Geometry MainIconGeometry
        {
            get => _mainIconGeometry;
            set
            {
                _mainIconGeometry = value;
                // Sets a local geometry on MainIcon. This property and MainIconGeometryKey both
                // write the same IconGeometry property, so they compete for its value.
                this.MainIcon.IconGeometry = value;
            }
        }

        //主Icon路径几何图形Key
        public string MainIconGeometryKey
        {
            get => _mainIconGeometryKey;
            set
            {
                _mainIconGeometryKey = value;
                // Creates a dynamic reference to the keyed geometry resource. _mainIconGeometry is
                // left unchanged, so MainIconGeometry does not report the resolved geometry.
                this.MainIcon.SetResourceReference(PrivotecIcon.IconGeometryProperty, value);
            }
        }
        #endregion
    }
}
