/*
 * Bindable state for one entry of a custom toggle-button style. It holds a checked flag, a
 * selected flag for the drawing unit and its arc, a display name, a key into the string mapping
 * store, a geometry, and arc start and end angles. Every setter passes the new value and its
 * backing field by reference to the inherited OnPropertyChanged helper, so writing the field and
 * notifying bindings stay in one place. The constructor fills only the name and key; the other
 * members stay at their defaults until bound code sets them.
 */
using Privotec.DrawLineTool.Util;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 自定义ToggleButton的样式模型
    /// </summary>
    public class CustomDragIconModel : NotifyPropertyChanged
    {
        #region 变量
        /// <summary>
        /// 按钮是否选中
        /// </summary>
        bool _isChecked = false;
        /// <summary>
        /// 绘制单元和弧线是否选中
        /// </summary>
        bool _isSelected = false;
        /// <summary>
        /// 中文显示的绘制单元名称
        /// </summary>
        string _chineseName;
        /// <summary>
        /// <see cref="PrivotecStringMappingStore"/>映射表键名
        /// </summary>
        string _nameKey;
        /// <summary>
        /// 几何图形
        /// </summary>
        Geometry _geometryValue;
        /// <summary>
        /// 画弧起始角度
        /// </summary>
        double _startAngle;
        /// <summary>
        /// 画弧结束角度
        /// </summary>
        double _endAngle;
        #endregion
        #region 属性
        /// <summary>
        /// 按钮是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The field is passed by ref so the base helper can assign it. Writing _isChecked
                // directly would skip change notification.
                OnPropertyChanged(value, ref _isChecked);
            }
        }
        /// <summary>
        /// 绘制单元和弧线是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // IsSelected is separate from IsChecked: one tracks the button state, the other
                // the selection of the drawing unit and its arc.
                OnPropertyChanged(value, ref _isSelected);
            }
        }
        /// <summary>
        /// 中文显示的绘制单元名称
        /// </summary>
        public string ChineseName
        {
            get { return _chineseName; }
            set
            {
                OnPropertyChanged(value, ref _chineseName);
            }
        }
        /// <summary>
        /// <see cref="PrivotecStringMappingStore"/>映射表键名
        /// </summary>
        public string NameKey
        {
            get { return _nameKey; }
            set
            {
                OnPropertyChanged(value, ref _nameKey);
            }
        }
        /// <summary>
        /// 几何图形
        /// </summary>
        public Geometry GeometryValue
        {
            get { return _geometryValue; }
            set
            {
                // GeometryValue starts as null until assigned.
                OnPropertyChanged(value, ref _geometryValue);
            }
        }
        /// <summary>
        /// 画弧起始角度
        /// </summary>
        public double StartAngle
        {
            get { return _startAngle; }
            set
            {
                // StartAngle and EndAngle both start at 0.0 until set. No ordering between them is
                // enforced.
                OnPropertyChanged(value, ref _startAngle);
            }
        }
        /// <summary>
        /// 画弧结束角度
        /// </summary>
        public double EndAngle
        {
            get { return _endAngle; }
            set
            {
                OnPropertyChanged(value, ref _endAngle);
            }
        }
        #endregion

        /// <summary>
        /// 初始化<see cref="CustomDragIconModel"/>实例。
        /// </summary>
        public CustomDragIconModel(string name, string key)
        {
            // The constructor goes through the property setters rather than the fields, so these
            // initial values are announced like any later change.
            ChineseName = name;
            NameKey = key;
        }
    }
}
