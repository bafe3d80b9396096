/*
 * Records one derived translucent brush: the resource key it was stored under, the base brush key
 * and the opacity. SourceSolidColorBrush keeps these records so it can find each brush again and
 * rebuild it when the theme changes.
 */
namespace Privotec.DrawLineTool.UI
{
    // 18.2及之前的版本
    /// <summary>
    /// 透明色画刷
    /// </summary>
    internal sealed class OpacityBrush
    {
        /// <summary>
        /// 画刷KEY
        /// </summary>
        public string BrushKey = string.Empty;

        /// <summary>
        /// 透明度
        /// </summary>
        public double OpacityValue = 1;

        /// <summary>
        /// 资源KEY
        /// </summary>
        public string ResourceKey = string.Empty;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="resourcekey"></param>
        /// <param name="brushkey"></param>
        /// <param name="opacityvalue"></param>
        public OpacityBrush(string resourcekey, string brushkey, double opacityvalue)
        {
            ResourceKey = resourcekey;
            OpacityValue = opacityvalue;
            BrushKey = brushkey;
        }

        public override bool Equals(object obj)
        {
            if (obj != null) {

                if (obj is OpacityBrush brush) {

                    // Equality ignores ResourceKey and compares BrushKey and OpacityValue exactly,
                    // while the hash comes from ResourceKey. The two agree only when ResourceKey
                    // is built from the other two fields.
                    return brush.BrushKey == BrushKey && brush.OpacityValue == OpacityValue;
                }
            }

            return false;
        }

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString()
        {
            // A null ResourceKey yields an empty string, so GetHashCode never calls through null.
            if (ResourceKey == null)
                return "";

            return ResourceKey;
        }
    }
}
