/*
 * Maps each visual layer type to a fixed display priority through one shared instance created on
 * first use. The priority table is static and read-only, so every caller sees the same ordering,
 * from background at 1 up to cross at 17 and tip at 18. A type that is not in the table falls back
 * to 0, the same value unknow maps to.
 */
using Privotec.Interface;
using System.Collections.Generic;

namespace Privotec.BusinessModule.Managers
{
    /// <summary>
    /// 可视层级管理类
    /// 提供FancyTV不同图表类型的展示优先级
    /// </summary>
    public class VisualLevelManager
    {
        #region manager

        /// <summary>
        /// Stays null until Instance is first read, and is read without the lock before the locked
        /// recheck.
        /// </summary>
        private static VisualLevelManager _manager;
        public static VisualLevelManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both saw null from each creating an instance.
                if (_manager == null)
                {
                    lock (_lock)
                    {
                        if (_manager == null)
                        {
                            _manager = new VisualLevelManager();
                        }
                    }
                }
                return _manager;
            }
        }
        /// <summary>
        /// The constructor is private, so Instance is the only way to obtain the manager.
        /// </summary>
        private VisualLevelManager() { }
        private static object _lock = new object();

        #endregion manager

        /// <summary>
        /// 图表可视层级表
        /// 规范化相应类型的展示层级
        /// </summary>
        private static readonly Dictionary<VisualLevelType, int> _visualLevelMap = new Dictionary<VisualLevelType, int>() {
            { VisualLevelType.unknow,0 },
            { VisualLevelType.background,1 },
            { VisualLevelType.cover_api,2 },
            { VisualLevelType.ground_k,3 },
            { VisualLevelType.ground_ma,4 },
            { VisualLevelType.ground_index_macd,5 },
            { VisualLevelType.ground_index_boll,6 },
            { VisualLevelType.ground_index_sar,7 },
            { VisualLevelType.ground_index_kdj,8 },
            { VisualLevelType.ground_index_rsi,9 },
            { VisualLevelType.ground_others,10 },
            { VisualLevelType.cover_api_none_ahead,11 },
            { VisualLevelType.adornment,12 },
            { VisualLevelType.ground_detect_dispose,13 },
            { VisualLevelType.mouse_guide,14 },
            { VisualLevelType.cover_light,15 },
            { VisualLevelType.cover_index,16 },
            { VisualLevelType.cross,17},
            { VisualLevelType.tip,18},
        };

        /// <summary>
        /// Example: ground_ma returns 4. A type missing from the table returns 0, which cannot be
        /// told apart from unknow.
        /// </summary>
        public int GetVisualLevel(VisualLevelType visualLevelType)
        {
            if (_visualLevelMap.TryGetValue(visualLevelType, out int level))
                return level;
            else
                return 0;
        }

        /// <summary>
        /// 图表层级基础数量
        /// </summary>
        public int LevelTotalCount => _visualLevelMap.Count;
    }
}
