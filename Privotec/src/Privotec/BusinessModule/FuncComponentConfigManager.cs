/*
 * Holds, for each market page key, the panels that page may show on its trend, K-line and tick
 * views, behind one shared instance. The first read of Instance runs the private constructor under
 * a lock, and the constructor fills three dictionaries in turn. While doing so, the trend and
 * K-line tables check ApiController.Instance.ProductType to decide whether index futures get two
 * participation panels. GetTrendComponents, GetCandleComponents and GetTickComponents look up a
 * page name and return the stored list, or a new empty list for an unknown page. The GetAll
 * methods ignore the dictionaries, build a fixed list on each call and read the product type each
 * time.
 */
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Interface;
using Flight.API;
using static Jalsavan.Sdk.NewProtocol;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Process-wide store of which optional panels each market page may show on its trend, K-line
    /// and tick views. The lists are built once, in the constructor, and are never rebuilt
    /// afterwards.
    /// </summary>
    public class FuncComponentConfigManager
    {
        /// <summary>
        /// The one instance shared by every caller. It stays null until the first read of Instance
        /// and is written only there, inside the lock. Nothing sets it back to null. So the three
        /// tables built by that first construction serve the whole process, and a different product
        /// type or token later on never leads to a rebuilt instance or refreshed lists.
        /// </summary>
        private static FuncComponentConfigManager _manager;

        /// <summary>
        /// Lazily creates the single instance. The outer null check skips the lock once the
        /// instance exists, and the inner check stops two threads that both passed the outer check
        /// from building two instances. The first access also fixes the lists for the rest of the
        /// process, so the product type must already be set when it happens.
        /// </summary>
        public static FuncComponentConfigManager Instance
        {
            // Every caller gets the same object through this getter, so the per-page lists it
            // hands out are shared between all of them. If the constructor throws, the exception
            // leaves the getter and the lock is released. The assignment to _manager never
            // happens, so it stays null and the next read of Instance attempts the whole
            // construction again from the start.
            get
            {
                // Trace two threads A and B reading Instance together before anything exists. Both
                // find _manager null here and move on to the lock. A gets the lock first and runs
                // the constructor, while B waits at the lock until A has finished and released it.
                if (_manager == null)
                {
                    // _lock is private and referenced nowhere else, so no other code can take it
                    // and hold up construction. The whole constructor runs while the lock is held.
                    // A thread that waits here therefore continues only after all three tables are
                    // filled and the finished instance has been stored in _manager.
                    lock (_lock)
                    {
                        // Continuing the trace: when B finally gets the lock, A has already stored
                        // its instance, so this test is false and B returns A's object. Without
                        // this second test, B would run the constructor again and overwrite
                        // _manager. A and B would then hold different instances, each with its own
                        // separate set of lists.
                        if (_manager == null)
                        {
                            // The constructor runs the three Init methods, which read
                            // CurrentToken.AuthPassport and ApiController.Instance.ProductType.
                            // Both must therefore be usable before the first read of Instance. The
                            // field is assigned only after the constructor returns, so a
                            // half-filled instance is not stored here when an Init method throws
                            // part way.
                            _manager = new FuncComponentConfigManager();
                        }
                    }
                }

                // From here on the instance is only read. No member of the class writes the
                // dictionaries after construction, so a list returned for a page keeps its
                // contents unless some caller edits it. The same object comes back on the first
                // call and on every later one.
                return _manager;
            }

        }

        /// <summary>
        /// A static field initializer, so it is assigned before any static member runs even though
        /// it is declared below Instance.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Keyed by QuotationLayoutKeys page names. Each key maps to the panels allowed on that
        /// page's trend (overview) view.
        /// </summary>
        private Dictionary<string, List<ComponentType>> _trendComponentsDic = new Dictionary<string, List<ComponentType>>();
        /// <summary>
        /// Maps the same QuotationLayoutKeys page names to the panels allowed on each page's K-line
        /// view. InitCandleComponentDic fills it with the same seventeen keys that the trend table
        /// holds. A page found in one of these two tables is therefore found in the other, though
        /// its two lists differ in content.
        /// </summary>
        private Dictionary<string, List<ComponentType>> _candleComponentsDic = new Dictionary<string, List<ComponentType>>();
        /// <summary>
        /// Panels allowed on each page's tick view. Unlike the other two tables, which each carry
        /// seventeen keys, this one holds only GoldSpot and IndexFuture. GetTickComponents
        /// therefore gives the empty fallback for pages such as SHSZ or Block, which do have trend
        /// and K-line lists.
        /// </summary>
        private Dictionary<string, List<ComponentType>> _tickComponentsDic = new Dictionary<string, List<ComponentType>>();

        /// <summary>
        /// The build order does not matter between the three tables, since each fills only its own
        /// dictionary.
        /// </summary>
        private FuncComponentConfigManager()
        {
            // Fills seventeen page lists for the trend view. Unless the product type is FutureDS
            // at this moment, it also appends the two participation panels to the IndexFuture
            // list. Example: on a non-FutureDS build, IndexFuture ends with 19 + 2 = 21 trend
            // panels; on FutureDS it keeps the 19 written out in the method.
            InitTrendComponentDic();
            // Fills the K-line table with List objects of its own, none shared with the trend
            // table. A caller that edits the trend list of a page leaves the K-line list for that
            // page untouched. This method makes its own product-type check rather than reusing the
            // result from the trend method.
            InitCandleComponentDic();
            // Builds the two tick lists. It reads neither the token nor the product type, so the
            // table it produces is the same on every build. GoldSpot and IndexFuture end up with
            // equal contents, seven panels each, kept in two separate lists.
            InitTickComponentDic();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void InitTrendComponentDic()
        {
            // Read from the current token at construction time, so a later change in authorization
            // does not alter these lists.
            bool isLevel2 = CurrentToken.AuthPassport.IsLevel2;

            // Add throws on a duplicate key, so clearing first lets this method run again without
            // an exception. Each page key must appear only once below.
            _trendComponentsDic.Clear();
            //板块
            _trendComponentsDic.Add(QuotationLayoutKeys.Block, new List<ComponentType>()
            {
                ComponentType.RiseFallDistribute,
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.TickChart,
                ComponentType.CandleChart,
                ComponentType.RemindWarm ,
                ComponentType.ImportantInfor,
                ComponentType.NewFXLX ,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //交易所
            _trendComponentsDic.Add(QuotationLayoutKeys.Exchange, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //贵金属
            _trendComponentsDic.Add(QuotationLayoutKeys.GoldSpot, new List<ComponentType>()
            {
                ComponentType.RiseFallDistribute,
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.RemindWarm ,
                ComponentType.TickChart,
                ComponentType.NewFXLX ,
                ComponentType.TouTiKuang ,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu, 
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //股指期货
            _trendComponentsDic.Add(QuotationLayoutKeys.IndexFuture, new List<ComponentType>()
            {
                ComponentType.RiseFallDistribute,
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.TickChart,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.FundVelocity,
                ComponentType.RemindWarm,
                ComponentType.Dapanliangli,
                ComponentType.NewFXLX ,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.ImportantInfor,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });
            // The product type is read once here. Futures-edition builds never get the two
            // participation panels on the index-futures trend view.
            if (ApiController.Instance.ProductType != ProductType.FutureDS)
            {
                // This must stay after the IndexFuture entry is added above. The indexer throws
                // KeyNotFoundException if the key is missing. The trend view uses the Chart form
                // of the cumulative participation panel, while the K-line view uses the Kline
                // form.
                _trendComponentsDic[QuotationLayoutKeys.IndexFuture].AddRange(new List<ComponentType> {
                    ComponentType.FundCumulativeParticipationChart,
                    ComponentType.ParticipantLongShortPositionAmounts
                });
            }
            //外盘
            _trendComponentsDic.Add(QuotationLayoutKeys.@global, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.NewFXLX ,
                ComponentType.ImportantInfor,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank, ComponentType.ConceptPlateInfo
            });
             //港股
            _trendComponentsDic.Add(QuotationLayoutKeys.hongkong, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.HKLineBoard,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.NewFXLX ,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank, ComponentType.ConceptPlateInfo
            });


            //指数
            _trendComponentsDic.Add(QuotationLayoutKeys.INDEX, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.RemindWarm ,
                ComponentType.TickChart,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.NewFXLX,
                ComponentType.ZhangDieKuang,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank, ComponentType.ConceptPlateInfo
            });

            // London gold has its own list, separate from GoldSpot. Unlike GoldSpot, it omits
            // RiseFallDistribute.
            _trendComponentsDic.Add(QuotationLayoutKeys.LondonGold, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.Dapanliangli,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.NewFXLX,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank, ComponentType.ConceptPlateInfo
            });

            // The three new-third-board keys (index, board, T) share identical trend lists. Keep
            // them in step when editing one of them.
            _trendComponentsDic.Add(QuotationLayoutKeys.NewThreeBoardIndex, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.NewFXLX,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo
            });

            // Built as a new List, apart from the NewThreeBoardIndex one, so changing the list
            // returned for one of these keys does not reach the other two. Each of the three holds
            // seventeen panels. The INDEX list has those same seventeen plus ZhangDieKuang, which
            // appears in no trend list other than INDEX and SHSZ.
            _trendComponentsDic.Add(QuotationLayoutKeys.NewThreeBoard, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.NewFXLX,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank, ComponentType.ConceptPlateInfo
            });

            // Last of the three new-third-board trend lists, written out in full rather than taken
            // from the others, so an edit to one leaves the other two as they are. FundVelocity is
            // absent here, as it is from every trend list other than IndexFuture and SHSZ.
            _trendComponentsDic.Add(QuotationLayoutKeys.NewThreeBoardT, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.NewFXLX,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo
            });

            // The bond page has no LimitUpAndFallCountTrend on the trend view, unlike most other
            // pages.
            _trendComponentsDic.Add(QuotationLayoutKeys.Bonds, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo
            });

            // The fund page carries the same fifteen panels as the bond page plus
            // LimitUpAndFallCountTrend, sixteen in all, in a different order. Neither the fund
            // list nor the bond trend list includes IndustryFundFlowTreeMap or RiseFallDistribute.
            // So a panel meant for both pages must be added to each list separately.
            _trendComponentsDic.Add(QuotationLayoutKeys.Fund, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.ImportantInfor,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo
            });

            //沪深A股
            _trendComponentsDic.Add(QuotationLayoutKeys.SHSZ, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.ZhangDieKuang,
                ComponentType.HKLineBoard,
                ComponentType.FundVelocity,
                ComponentType.RemindWarm,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            // The UK and USA pages omit FundPosition and LimitUpThermometer.
            _trendComponentsDic.Add(QuotationLayoutKeys.UK, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.RemindWarm,
                ComponentType.Dapanliangli,
                ComponentType.HKLineBoard,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank, ComponentType.ConceptPlateInfo,
            });

            // USA holds the same thirteen panels as UK in a different order, and these two are the
            // shortest trend lists in the table. The hongkong list is the same thirteen plus
            // IndustryFundFlowTreeMap. Keep USA and UK matched when adding a panel to one, unless
            // the difference is intended.
            _trendComponentsDic.Add(QuotationLayoutKeys.USA, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo
            });
            //昨日涨停板
            _trendComponentsDic.Add(QuotationLayoutKeys.YesterdayUpperBlock, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend, ComponentType.Dapanliangli,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.CandleChart,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo
            });
        }

        /// <summary>
        /// 初始化K线图组件
        /// </summary>
        private void InitCandleComponentDic()
        {
            // As in the trend table, clearing before adding lets the method be re-run without
            // duplicate-key exceptions from Add.
            bool isLevel2 = CurrentToken.AuthPassport.IsLevel2;
            // The trend table is already filled by the time this runs, but the two tables share no
            // List objects, so this Clear leaves the trend lists intact. KlineCurrentPrice,
            // HorizontalMenu, CirculationStabilityDistribute, IndicatorCombination and
            // CreditPosition sit on every K-line page yet in no trend list. Kline_DapanZhibiao is
            // on every K-line page except YesterdayUpperBlock.
            _candleComponentsDic.Clear();
            //板块
            _candleComponentsDic.Add(QuotationLayoutKeys.Block, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.RiseFallDistribute,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.TickChart,
                ComponentType.RemindWarm,
                ComponentType.CandleChart,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.KlineCurrentPrice,
                ComponentType.HorizontalMenu,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.NewFXLX,
                ComponentType.Dapanliangli,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //交易所
            _candleComponentsDic.Add(QuotationLayoutKeys.Exchange, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.KlineCurrentPrice,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //贵金属
            _candleComponentsDic.Add(QuotationLayoutKeys.GoldSpot, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.RiseFallDistribute,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //股指期货
            _candleComponentsDic.Add(QuotationLayoutKeys.IndexFuture, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.RiseFallDistribute,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.TickChart,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.NewFXLX,
                ComponentType.Dapanliangli,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });
            // Same product rule as the trend table, but the K-line uses
            // FundCumulativeParticipationKline. This must follow the IndexFuture Add just above,
            // or the indexer throws.
            if (ApiController.Instance.ProductType != ProductType.FutureDS)
            {
                // Appends to the end of the list, so the two participation panels come last for
                // index futures.
                _candleComponentsDic[QuotationLayoutKeys.IndexFuture].AddRange(new List<ComponentType> {
                    ComponentType.FundCumulativeParticipationKline,
                    ComponentType.ParticipantLongShortPositionAmounts
                });
            }
            //外盘
            _candleComponentsDic.Add(QuotationLayoutKeys.@global, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli, ComponentType.RiseFallDistribute,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard, ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //港股
            _candleComponentsDic.Add(QuotationLayoutKeys.hongkong, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HorizontalMenu,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });


            //指数
            _candleComponentsDic.Add(QuotationLayoutKeys.INDEX, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.RiseFallDistribute,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.Dapanliangli,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            // Unlike the other K-line lists, this one includes ImportantInfor.
            _candleComponentsDic.Add(QuotationLayoutKeys.LondonGold, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.ImportantInfor,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            // These new-third-board K-line lists are identical to each other.
            _candleComponentsDic.Add(QuotationLayoutKeys.NewThreeBoardIndex, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });
            // Holds the same twenty-three panels as NewThreeBoardIndex, in a List object of its
            // own. The INDEX K-line list is these twenty-three plus RiseFallDistribute. That
            // mirrors the trend table, where INDEX is the new-third-board list plus ZhangDieKuang.
            _candleComponentsDic.Add(QuotationLayoutKeys.NewThreeBoard, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });
            // In a different order, these twenty-three panels are exactly those of the SHSZ, Bonds
            // and Fund K-line lists as well. Nothing links the lists, so a panel meant for all of
            // these pages has to be added to each of the six entries one by one.
            _candleComponentsDic.Add(QuotationLayoutKeys.NewThreeBoardT, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //沪深A股
            _candleComponentsDic.Add(QuotationLayoutKeys.SHSZ, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.FundPosition,ComponentType.LimitUpThermometer,
                ComponentType.KlineCurrentPrice, ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.Dapanliangli,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            // The UK and USA K-line lists omit CandleChart, FundPosition, LimitUpThermometer and
            // the CandlePage windows.
            _candleComponentsDic.Add(QuotationLayoutKeys.UK, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.RemindWarm,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao, ComponentType.HKLineBoard,
                ComponentType.HorizontalMenu,
                ComponentType.KlineCurrentPrice,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            // USA carries the same seventeen K-line panels as UK and hongkong, each in its own
            // order. None of the three has IndustryFundFlowTreeMap. Apart from
            // YesterdayUpperBlock, every other K-line list includes that panel.
            _candleComponentsDic.Add(QuotationLayoutKeys.USA, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HorizontalMenu,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //债券
            _candleComponentsDic.Add(QuotationLayoutKeys.Bonds, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard, ComponentType.RemindWarm,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,ComponentType.KlineCurrentPrice,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //基金
            _candleComponentsDic.Add(QuotationLayoutKeys.Fund, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.CandleChart,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.RemindWarm,ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.KlineCurrentPrice,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.TickChart,
                ComponentType.NewFXLX,
                ComponentType.Dapanliangli,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            //昨日涨停板
            _candleComponentsDic.Add(QuotationLayoutKeys.YesterdayUpperBlock, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.HKLineBoard,
                ComponentType.CandleChart,
                ComponentType.Dapanliangli,
                ComponentType.HorizontalMenu, ComponentType.RemindWarm,
                ComponentType.KlineCurrentPrice,
                ComponentType.TickChart,
                ComponentType.FundPosition, ComponentType.LimitUpThermometer, ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });
        }

        /// <summary>
        /// Only GoldSpot and IndexFuture have tick-view panels. Every other page gets an empty list
        /// from GetTickComponents. The product type has no effect here.
        /// </summary>
        private void InitTickComponentDic()
        {
            // Clearing first keeps the method re-runnable, because Add throws on a duplicate key.
            _tickComponentsDic.Clear();

            // GoldSpot's seven tick panels. IndexFuture below gets the same seven in a list of its
            // own, so a caller that edits one tick list leaves the other unchanged. If the two
            // pages should keep showing the same tick panels, both entries must be edited
            // together.
            _tickComponentsDic.Add(QuotationLayoutKeys.GoldSpot, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.Dapanliangli,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });

            // This list never receives the participation panels that the trend and K-line tables
            // append for non-FutureDS products. It stays at seven panels on every build,
            // regardless of the product type.
            _tickComponentsDic.Add(QuotationLayoutKeys.IndexFuture, new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.Dapanliangli,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            });
        }
       
        /// <summary>
        /// 获取走势组件
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public List<ComponentType> GetTrendComponents(string pageName)
        {
            // Returns the stored list itself, not a copy. A caller that adds to or removes from it
            // changes the configuration for every later caller. A null pageName makes TryGetValue
            // throw ArgumentNullException.
            if (_trendComponentsDic.TryGetValue(pageName, out var resList))
            {
                // The dictionary was created without a comparer, so the lookup uses the default
                // ordinal, case-sensitive string comparison. The name must match a
                // QuotationLayoutKeys value exactly. Example: for IndexFuture on a non-FutureDS
                // build this returns 21 panels, the 19 listed plus the two participation panels
                // appended at construction; on FutureDS it returns 19.
                return resList;
            }
            // An unknown page gets a fresh empty list, so callers can iterate without a null
            // check. Changes to that list are not kept.
            return new List<ComponentType>();
        }
        /// <summary>
        /// 获取K线图组件
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public List<ComponentType> GetCandleComponents(string pageName)
        {
            // Same sharing rule as GetTrendComponents: the stored list is returned by reference.
            if (_candleComponentsDic.TryGetValue(pageName, out var resList))
            {
                // For IndexFuture on a non-FutureDS build, the list holds 26 panels, ending with
                // FundCumulativeParticipationKline and ParticipantLongShortPositionAmounts; on
                // FutureDS it holds 24. The count follows the product type seen when the instance
                // was first built, not the product type at the time of this call.
                return resList;
            }
            // An unknown page yields a new empty list each call.
            return new List<ComponentType>();
        }
        /// <summary>
        /// 获取分时图组件
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public List<ComponentType> GetTickComponents(string pageName)
        {
            // Only GoldSpot and IndexFuture match here. Any other page name falls through to the
            // empty list.
            if (_tickComponentsDic.TryGetValue(pageName, out var resList))
            {
                // Reached only for GoldSpot and IndexFuture, each returning its own seven-panel
                // list. The two are equal in content but are different objects, so comparing them
                // by reference gives false.
                return resList;
            }
            // A new List is created on every miss, so two calls for the same unknown page return
            // different objects. Adding panels to one of them does not create an entry for that
            // page in the tick table.
            return new List<ComponentType>();
        }

        /// <summary>
        /// 获取走势图上所有历史组件
        /// </summary>
        /// <returns></returns>
        public List<ComponentType> GetAllTrendComponents()
        {
            // A new list is built on every call, so callers may modify it freely. It is the full
            // set of trend panels across all pages, independent of any page key.
            var resList = new List<ComponentType>()
            {
                ComponentType.ZhangDieKuang,
                ComponentType.TickChart,
                ComponentType.CandleChart,
                ComponentType.RemindWarm ,
                ComponentType.UpDownsTrend,
                ComponentType.RiseFallDistribute,
                ComponentType.HKLineBoard,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.Dapanliangli,
                ComponentType.LimitUpAndFallCountTrend,
                ComponentType.FundVelocity,
                ComponentType.NewFXLX ,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.ImportantInfor ,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            };
            // The product type is read on each call here, unlike the per-page tables, which read
            // it only once at construction.
            if (ApiController.Instance.ProductType != ProductType.FutureDS)
            {
                // The Chart form of the participation panel, matching the trend table.
                resList.AddRange(new List<ComponentType> {
                    ComponentType.FundCumulativeParticipationChart,
                    ComponentType.ParticipantLongShortPositionAmounts
                });
            }
            // Returns 19 panels on FutureDS and 21 otherwise, with the two extras last. This
            // method reads the product type now, while GetTrendComponents uses the value seen at
            // construction. So a product type that changes after the first Instance read can make
            // the two disagree about the participation panels.
            return resList;
        }
        /// <summary>
        /// 获取K线图上所有组件
        /// </summary>
        /// <returns></returns>
        public List<ComponentType> GetAllCandleComponents()
        {
            // A new list on every call: the full set of K-line panels across all pages.
            var resList = new List<ComponentType>()
            {
                ComponentType.TickChart,
                ComponentType.CandleChart,
                ComponentType.RemindWarm,
                ComponentType.UpDownsTrend,
                ComponentType.RiseFallDistribute,
                ComponentType.KlineCurrentPrice,
                ComponentType.Kline_DapanZhibiao,
                ComponentType.HKLineBoard,
                ComponentType.FundPosition,
                ComponentType.LimitUpThermometer,
                ComponentType.CandlePage_BigWindow,
                ComponentType.CandlePage_Scrape,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.Dapanliangli,
                ComponentType.NewFXLX,
                ComponentType.TouTiKuang,
                ComponentType.FundNetInflow,
                ComponentType.CirculationStabilityDistribute,
                ComponentType.IndicatorCombination,
                ComponentType.CreditPosition,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            };
            // The product type is read on each call. This adds the Kline form of the participation
            // panel, matching the K-line table.
            if (ApiController.Instance.ProductType != ProductType.FutureDS)
            {
                // Appends 2 to the 24 panels above, giving 26 on non-FutureDS products and 24 on
                // FutureDS. ParticipantLongShortPositionAmounts goes into both the trend and
                // K-line full lists. Only the cumulative participation panel switches between its
                // Chart and Kline forms.
                resList.AddRange(new List<ComponentType> {
                    ComponentType.FundCumulativeParticipationKline,
                    ComponentType.ParticipantLongShortPositionAmounts
                });
            }

            // The per-page K-line table is not read here. A panel added to some page's list shows
            // up in this result only if it is also written into the list above.
            return resList;
        }
        /// <summary>
        /// 获取分时图上所有组件
        /// </summary>
        /// <returns></returns>
        public List<ComponentType> GetAllTickComponents()
        {
            // A fresh list per call, so callers may modify it.
            var resList = new List<ComponentType>()
            {
                ComponentType.UpDownsTrend,
                ComponentType.HorizontalMenu,
                ComponentType.IndustryFundFlowTreeMap,
                ComponentType.HuaHongAiGu,
                ComponentType.ConceptRank,
                ComponentType.ConceptPlateInfo,
            };
            // Returns six panels on every call, with no product check, so the participation panels
            // never appear in the full tick list. Like the other GetAll methods, it reads no
            // dictionary and gives the same contents whatever page the caller has in mind.
            return resList;
        }

    }
}
