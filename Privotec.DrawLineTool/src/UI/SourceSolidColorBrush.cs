/*
 * Singleton that returns SolidColorBrushes from the merged theme dictionary holding BrushKeys.F1
 * and derives translucent copies of them. MakeOpacityBrushKey and MakeOpacityBrush both store a
 * derived brush in that dictionary under "OpacityBrush.<key>.<opacity>" and record it in
 * OpacityList. When Theme raises NewThemeColorChanged, the handler finds the dictionary again and
 * rebuilds every recorded brush from the new base color under the same key. BrushCache is
 * separate: a static cache of frozen brushes keyed by Color.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 主题系统的 画刷源
    /// </summary>
    public class SourceSolidColorBrush
    {
        private ResourceDictionary TargetRd; // 根资源字典

        /// <summary>
        /// Static and never cleared: it gains one entry per distinct Color and is shared by every
        /// instance.
        /// </summary>
        private static Dictionary<Color, SolidColorBrush> BrushCache { get; } = new Dictionary<Color, SolidColorBrush>();

        public ResourceDictionary BrushesResources => TargetRd;

        /// <summary>
        /// Entries are added only when the base brush resolves, and they are never removed.
        /// </summary>
        private List<OpacityBrush> OpacityList = new List<OpacityBrush>();
        private SourceSolidColorBrush()
        {
            // 这里很重要，要深层次找到对应的资源字典，它是根据key是否存在来判断的，key应该放在最终的ResourceDictionary里面
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);
            Theme.NewThemeColorChanged += new Theme.ThemeColorChangedEventHandler(Theme_ThemeColorChanged);
        }

        internal static SourceSolidColorBrush Current { get; set; } = new SourceSolidColorBrush();

        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            // The dictionary must be found again before the loop because the rebuilt brushes are
            // written into it. The base color is read application-wide through Theme.ResourceAs,
            // and an entry whose base key no longer resolves is skipped.
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);

            foreach (var item in OpacityList) {

                SolidColorBrush sourcebrush = null;
                var brush = Theme.ResourceAs<SolidColorBrush>(item.BrushKey);
                if (brush != null) {

                    sourcebrush = brush.OfStrength(item.OpacityValue);
                    TargetRd[item.ResourceKey] = sourcebrush;
                }
            }
        }

        public SolidColorBrush this[string brushkey]
        {
            get
            {
                if (string.IsNullOrEmpty(brushkey)) {

                    return Brushes.Transparent;
                }
                // A missing key or a value that isn't a SolidColorBrush gives null; only a null or
                // empty key gives Transparent.
                var brush = TargetRd[brushkey] as SolidColorBrush;
                if (brush != null) {
                    // freeze 冻结 之后不能修改，如果需要修改请调SourceSolidColorBrush.OpacitySolidColorBrush
                    brush.Freeze();
                }

                return brush;
            }
        }

        /// <summary>
        /// 18.2及之前的版本
        /// </summary>
        /// <param name="brushkey"></param>
        /// <param name="opacity"></param>
        /// <returns></returns>
        public string MakeOpacityBrushKey(string brushkey, double opacity)
        {
            // Opacity is compared exactly, so 0.5 and 0.50001 create two separate entries.
            var entry = OpacityList.Find(o => o.BrushKey == brushkey && o.OpacityValue == opacity); //判断列表里有没有对应key
            if (entry != null) { //存在直接返回
                return entry.ResourceKey;
            }

            // If the base brush is missing, the original key is returned unchanged and nothing is
            // recorded, so a later call tries again.
            var key = brushkey;
            SolidColorBrush targetBrush = null;
            var brush = Theme.ResourceAs<SolidColorBrush>(brushkey);
            if (brush != null) {
                targetBrush = brush.OfStrength(opacity);
                // For example, "Brush.C1" at 0.5 becomes "OpacityBrush.Brush.C1.0.5". The double
                // is formatted with the current culture, so the key text can differ between
                // cultures.
                key = "OpacityBrush." + brushkey + "." + opacity;
                OpacityList.Add(new OpacityBrush(key, brushkey, opacity));
                TargetRd[key] = targetBrush;
            }
            return key;
        }

        /// <summary>
        /// 根据颜色串获得临时画刷key
        /// </summary>
        /// <param name="colorStr"></param>
        /// <returns></returns>
        public string GetTempBrushKeyFromColorStr(string colorStr)
        {
            var key = "TempBrushKey." + colorStr;
            // Existence is checked application-wide, so any SolidColorBrush already stored under
            // this key is kept. Otherwise the string is parsed, so "#FF0000" gives the key
            // "TempBrushKey.#FF0000", and BrushConverter throws for text it cannot parse.
            if (Theme.ResourceAs<SolidColorBrush>(key) is null) {
                var brush = (Brush)(new BrushConverter().ConvertFromString(colorStr));
                TargetRd[key] = brush;
            }
            return key;
        }

        /// <summary>
        /// 18.3之后的版本
        /// </summary>
        /// <param name="brushkey"></param>
        /// <param name="opacity"></param>
        /// <returns></returns>
        public SolidColorBrush MakeOpacityBrush(string brushkey, double opacity)
        {
            var entry = OpacityList.Find(o => o.BrushKey == brushkey && o.OpacityValue == opacity); //判断列表里有没有对应key
            if (entry != null) { //存在直接返回

                // Going through the indexer reads the stored brush from TargetRd and freezes it.
                return this[entry.ResourceKey];
            }

            var key = brushkey;
            SolidColorBrush targetBrush = null;
            var brush = Theme.ResourceAs<SolidColorBrush>(brushkey);
            if (brush != null) {
                targetBrush = brush.OfStrength(opacity);
                key = "OpacityBrush." + brushkey + "." + opacity;
                OpacityList.Add(new OpacityBrush(key, brushkey, opacity));
                TargetRd[key] = targetBrush;
            }
            // Returns null when the base key is missing, unlike MakeOpacityBrushKey, which returns
            // the key in that case.
            return targetBrush;
        }

        /// <summary>
        /// 由Color转为冻结画刷
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public SolidColorBrush CreateFrozenSolidColorBrush(Color color)
        {
            // The same Color always returns the same frozen instance.
            if (BrushCache.TryGetValue(color, out var brush)) {
                return brush;
            }

            var newBrush = new SolidColorBrush(color);
            newBrush.Freeze();
            BrushCache.Add(color, newBrush);
            return newBrush;
        }
    }
}
