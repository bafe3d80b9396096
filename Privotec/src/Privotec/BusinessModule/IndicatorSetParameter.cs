/*
 * Stores indicator settings per chart period string: line styles, line models, parameter values,
 * names, min/max ranges and parameter models, each in its own map. The key "ALL" acts as a
 * fallback for every period. Each getter tries the exact period, then "ALL", then returns a new
 * empty list, and the fallback is decided separately for each map. Setting "ALL" first clears
 * every map in that group (line maps or parameter maps), so all periods then share the ALL entry
 * until one is given its own override. The getters return the stored list instances, not copies.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Privotec.Sdk;

namespace Privotec.BusinessModule
{
    public sealed class IndicatorSetParameter
    {
        private readonly Dictionary<string, List<string>> _paramNameMap = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, List<double>> _paramValMap = new Dictionary<string, List<double>>();
        private readonly Dictionary<string, List<KeyValuePair<double, double>>> _paramMinMaxMap = new Dictionary<string, List<KeyValuePair<double, double>>>();
        private readonly Dictionary<string, List<IndicatorLineInfo>> _indicatorLineInfosMap = new Dictionary<string, List<IndicatorLineInfo>>();
        private readonly Dictionary<string, List<IndicatorParamModel>> _indicatorParamModelMap = new Dictionary<string, List<IndicatorParamModel>>();
        private readonly Dictionary<string, List<IndicatorLineInfoModel>> _indicatorLineInfoModelMap = new Dictionary<string, List<IndicatorLineInfoModel>>();

        private static readonly string ALL_PERIOD_STR = "ALL";
        /// <summary>
        /// 设置指标线信息
        /// </summary>
        /// <param name="periodStr"></param>
        /// <param name="showList"></param>
        /// <param name="colorList"></param>
        /// <param name="lineNameList"></param>
        /// <param name="lineWidthList"></param>
        public void SetLineStyle(string periodStr, List<int> showList, List<string> colorList, List<string> lineNameList, List<double> lineWidthList, List<IndicatorLineInfoModel> indicatorLineInfoModels)
        {
            var lineInfo = new List<IndicatorLineInfo>();
            // The line list is built only when lineNameList is present, names match colors in
            // count, and shows match widths in count; otherwise an empty list is still stored. For
            // example, names [A,B], colors ["1","2"], shows [1,0] and widths [1,2] give A shown at
            // width 1 and B hidden at width 2.
            if (lineNameList != null && lineNameList.Count == colorList.Count && showList.Count == lineWidthList.Count)
            {
                for (var i = 0; i < lineNameList.Count; i++)
                {
                    // Only a show value of exactly 1 makes a line visible, so 0 or 2 both hide it.
                    lineInfo.Add(new IndicatorLineInfo() { Name = lineNameList[i], ColorIndex = colorList[i], IsShow = showList[i] == 1, LineWidth = lineWidthList[i] });
                }
            }

            //所有周期的配置信息一致，只使用ALL配置
            if (periodStr == ALL_PERIOD_STR)
            {
                // periodStr is not checked in this overload and must be non-null, because the
                // dictionary indexer below throws on a null key.
                _indicatorLineInfosMap.Clear();
                _indicatorLineInfoModelMap.Clear();
            }

            _indicatorLineInfosMap[periodStr] = lineInfo;

            if (indicatorLineInfoModels != null)
            {
                _indicatorLineInfoModelMap[periodStr] = indicatorLineInfoModels;
            }
        }
        /// <summary>
        /// 设置指标线信息
        /// </summary>
        /// <param name="periodStr"></param>
        /// <param name="lineInfo"></param>
        public void SetLineStyle(string periodStr, List<IndicatorLineInfo> lineInfo, List<IndicatorLineInfoModel> indicatorLineInfoModels)
        {
            if (string.IsNullOrEmpty(periodStr))
            {
                return;
            }
            //所有周期的配置信息一致，只使用ALL配置
            if (periodStr == ALL_PERIOD_STR)
            {
                // With "ALL" and a null lineInfo, this clearing leaves the line-info map empty, so
                // every period then gets an empty list.
                _indicatorLineInfosMap.Clear();
                _indicatorLineInfoModelMap.Clear();
            }

            // A null argument leaves the existing entry for this period in place.
            if (lineInfo != null)
            {
                _indicatorLineInfosMap[periodStr] = lineInfo;
            }

            if (indicatorLineInfoModels != null)
            {
                _indicatorLineInfoModelMap[periodStr] = indicatorLineInfoModels;
            }
        }

        /// <summary>
        /// 获取指标线信息
        /// </summary>
        /// <param name="periodStr"></param>
        /// <returns></returns>
        public List<IndicatorLineInfo> GetLineInfo(string periodStr)
        {
            if (string.IsNullOrEmpty(periodStr)) return new List<IndicatorLineInfo>();
            List<IndicatorLineInfo> val;

            // If "D" has its own entry it is returned; a period with no entry, such as "W", gets
            // the ALL list.
            if (_indicatorLineInfosMap.TryGetValue(periodStr, out val) || _indicatorLineInfosMap.TryGetValue(ALL_PERIOD_STR, out val))
            {
                return val;
            }
            return new List<IndicatorLineInfo>();
        }

        public List<IndicatorLineInfoModel> GetIndicatorLineInfoModels(string periodStr)
        {
            if (string.IsNullOrEmpty(periodStr)) return new List<IndicatorLineInfoModel>();
            if (_indicatorLineInfoModelMap.TryGetValue(periodStr, out var val) || _indicatorLineInfoModelMap.TryGetValue(ALL_PERIOD_STR, out val))
            {
                return val;
            }
            return new List<IndicatorLineInfoModel>();
        }

        /// <summary>
        /// 设置公式参数配置信息
        /// </summary>
        /// <param name="periodStr"></param>
        /// <param name="paramValList"></param>
        /// <param name="paramNameList"></param>
        /// <param name="paramMinMaxList"></param>
        /// <param name="indicatorParamModels"></param>
        public void SetParamVal(string periodStr, List<double> paramValList, List<string> paramNameList, List<KeyValuePair<double, double>> paramMinMaxList, List<IndicatorParamModel> indicatorParamModels)
        {
            if (string.IsNullOrEmpty(periodStr))
            {
                return;
            }
            //所有周期的配置信息一致，只使用ALL配置
            if (periodStr == ALL_PERIOD_STR)
            {
                // Only the four parameter maps are cleared here; line settings keep their
                // per-period entries.
                _paramMinMaxMap.Clear();
                _paramNameMap.Clear();
                _paramValMap.Clear();
                _indicatorParamModelMap.Clear();
            }

            // Each list is stored independently, so a period can override values while its names
            // still fall back to ALL.
            if (paramValList != null)
            {
                _paramValMap[periodStr] = paramValList;
            }

            if (paramNameList != null)
            {
                _paramNameMap[periodStr] = paramNameList;
            }

            if (paramMinMaxList != null)
            {
                _paramMinMaxMap[periodStr] = paramMinMaxList;
            }

            if (indicatorParamModels != null)
            {
                _indicatorParamModelMap[periodStr] = indicatorParamModels;
            }
        }

        /// <summary>
        /// 获取当前设置的公式参数值
        /// </summary>
        /// <param name="periodStr"></param>
        /// <returns></returns>
        public List<double> GetParamValList(string periodStr)
        {
            if (string.IsNullOrEmpty(periodStr)) return new List<double>();
            if (_paramValMap.TryGetValue(periodStr, out var val) || _paramValMap.TryGetValue(ALL_PERIOD_STR, out val))
            {
                return val;
            }
            return new List<double>();
        }

        /// <summary>
        /// 获取公式参数最大/最小值
        /// </summary>
        /// <param name="periodStr"></param>
        /// <returns></returns>
        public List<KeyValuePair<double, double>> GetParamMinMaxVal(string periodStr)
        {
            if (string.IsNullOrEmpty(periodStr)) return new List<KeyValuePair<double, double>>();
            if (_paramMinMaxMap.TryGetValue(periodStr, out var val) || _paramMinMaxMap.TryGetValue(ALL_PERIOD_STR, out val))
            {
                return val;
            }
            return new List<KeyValuePair<double, double>>();
        }

        /// <summary>
        /// 获取公式参数名称
        /// </summary>
        /// <param name="periodStr">k线周期</param>
        /// <returns></returns>
        public List<string> GetParamName(string periodStr)
        {
            if (string.IsNullOrEmpty(periodStr)) return new List<string>();
            if (_paramNameMap.TryGetValue(periodStr, out var val) || _paramNameMap.TryGetValue(ALL_PERIOD_STR, out val))
            {
                return val;
            }
            return new List<string>();
        }

        public List<IndicatorParamModel> GetIndicatorParamModels(string periodStr)
        {
            if (string.IsNullOrEmpty(periodStr)) return new List<IndicatorParamModel>();
            if (_indicatorParamModelMap.TryGetValue(periodStr, out var val) || _indicatorParamModelMap.TryGetValue(ALL_PERIOD_STR, out val))
            {
                return val;
            }
            return new List<IndicatorParamModel>();
        }

        /// <summary>
        /// 是否支持ALL
        /// </summary>
        /// <returns></returns>
        public bool IsSupportAllPeriod()
        {
            // The answer depends only on the line-model map: {ALL} gives true, while {ALL, D} or
            // an empty map gives false, whatever the parameter maps hold.
            if (_indicatorLineInfoModelMap.Count == 0)
            {
                return false;
            }
            else if (_indicatorLineInfoModelMap.Count == 1 && _indicatorLineInfoModelMap.ContainsKey(ALL_PERIOD_STR))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The period is dropped from all six maps. Removing "ALL" takes away the fallback, so
        /// periods without their own entries then get empty lists.
        /// </summary>
        public void RemovePeriodConfig(string periodStr)
        {
            if (string.IsNullOrEmpty(periodStr))
            {
                return;
            }
            _paramMinMaxMap.Remove(periodStr);
            _paramNameMap.Remove(periodStr);
            _indicatorLineInfosMap.Remove(periodStr);
            _indicatorLineInfoModelMap.Remove(periodStr);
            _indicatorParamModelMap.Remove(periodStr);
            _paramValMap.Remove(periodStr);
        }
    }

    public class IndicatorLineInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// The defaults give a visible line of width 1.0 using color index "0".
        /// </summary>
        public double LineWidth { get; set; } = 1.0;
        public string ColorIndex { get; set; } = "0";
        public bool IsShow { get; set; } = true;
        public Pen LinePen
        {
            // Recomputed on every read, so changes to ColorIndex or LineWidth show up in the next
            // pen.
            get => IndicatorBrushConverter.GetPenFromBrushKey(ColorIndex, LineWidth);
        }
    }
}
