/*
 * Singleton view model for the drawing-line plan manager panel. It tracks the chart's current
 * market, code, period and applied plan, and it fills the local-plan, subscribed-plan and
 * recommended-plan lists, the period selector and the security search box. InitPlanManager,
 * SetNewSecurity and SetPeriod share one cancellation source: each delays its work by 200 or 400
 * ms, and a newer call cancels a pending one before the work reaches the UI thread through the
 * dispatcher. A refresh reads the persisted applied share ID and rebuilds the single local-plan
 * entry from a screenshot or stored image. It then starts HTTP requests that rebuild the
 * subscribed and recommended lists, downloading preview and avatar images into a per-market_code
 * cache folder. Commands bound to the view apply, subscribe, unsubscribe or open plan posts,
 * switch the chart's period or security, and filter the cached list of securities that have
 * subscribed plans.
 */
using Drawing.Abstraction.DrawLineToolInterface;
using Privotec.Core;
using Privotec.DrawLineTool.Model.DrawLineShareModel;
using Privotec.DrawLineTool.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using JsonHelper = Privotec.Util.JsonHelper;

namespace Privotec.DrawLineTool.MVVM
{
    /// <summary>
    /// The private constructor leaves GetInstance as the only way to obtain this view model, so all
    /// users share one set of lists and one set of current-context fields.
    /// </summary>
    class PlanManagerVM : NotifyPropertyChanged
    {
        /// <summary>
        /// Lazily created instance, published by GetInstance under _locker.
        /// </summary>
        private static PlanManagerVM _planManagerVM;
        private static readonly object _locker = new object();

        /// <summary>
        /// Default caption of the overflow period button, restored whenever the selected period is
        /// not one of the overflow periods.
        /// </summary>
        private const string MORETEXT = "更多";
        /// <summary>
        /// Used with a strict greater-than test: InitSelectedPeriods puts indices 0 to 6 (seven
        /// periods) in the main row, and RequestSubscribedPlanSecurityListAsync only reorders by
        /// the user's self-stock list when more than six securities come back.
        /// </summary>
        private const int DISPLAYITEMMAXCOUNT = 6;

        /// <summary>
        /// Security the panel currently describes; SetPeriod ignores calls for any other security,
        /// and UpdatePlanInfo resets the search cache and text when it changes.
        /// </summary>
        private Security _currentSecuity = null;
        /// <summary>
        /// Grid used for the local-plan screenshot in UpdateLocalAndSubcribedPlans; set by
        /// SetNewSecurity and SetPeriod, and while it is null the stored local image is loaded
        /// instead.
        /// </summary>
        private Grid _cutGrid;
        /// <summary>
        /// Shared debounce source for InitPlanManager, SetNewSecurity and SetPeriod: each call
        /// cancels whatever update another of them queued, so only the latest of a burst reaches
        /// the UI.
        /// </summary>
        private CancellationTokenSource _UpdateCancellationTokenSource;
        /// <summary>
        /// Cache of securities that have subscribed plans, filled on the first opening of the
        /// search box and filtered by OnSearchTextChanged; clearing it makes the next opening
        /// request the list again.
        /// </summary>
        private List<SubscribePlanCountModel> _allDrawLineSecurityList = new List<SubscribePlanCountModel>();

        /// <summary>
        /// Market, code and period as strings, compared against the chart in UpdatePlanInfo and
        /// used to build the request queries and cache folder paths.
        /// </summary>
        private string _currentMarket = string.Empty;
        private string _currentCode = string.Empty;
        private string _currentPeriodID = string.Empty;
        /// <summary>
        /// Share ID of the plan in use for the current context; LOCALPLANID stands for the user's
        /// own drawing.
        /// </summary>
        private long _currentAppliedID = DrawlinePlanShareManager.LOCALPLANID;
        /// <summary>
        /// Fallback avatar used when a plan's avatar file is not on disk; DeletePlanFile does not
        /// delete a path equal to it.
        /// </summary>
        private readonly string _backUpAvatarAddress = AppDomain.CurrentDomain.BaseDirectory + "res/user_avatar.png";
        public string FireImageAddress { get; set; } = AppDomain.CurrentDomain.BaseDirectory + "res/FireImage.png";

        /// <summary>
        /// DisplayedPeriodList is the main period row and MorePeriodsList the overflow menu; both
        /// are filled by InitSelectedPeriods.
        /// </summary>
        private ObservableCollection<PeriodInfoModel> _displayedPeriodList = new ObservableCollection<PeriodInfoModel>();
        private ObservableCollection<PeriodInfoModel> _morePeriodsList = new ObservableCollection<PeriodInfoModel>();
        /// <summary>
        /// MyPlanList holds only the single local-plan entry built by InitLocalPlan; the subscribed
        /// and recommended lists are rebuilt from server replies.
        /// </summary>
        private ObservableCollection<DrawLinePlanInfoModel> _myPlanList = new ObservableCollection<DrawLinePlanInfoModel>();
        private ObservableCollection<DrawLinePlanInfoModel> _subscribedPlanList = new ObservableCollection<DrawLinePlanInfoModel>();
        private ObservableCollection<DrawLinePlanInfoModel> _recommendPlanList = new ObservableCollection<DrawLinePlanInfoModel>();

        private string _codeNameTitle;
        private string _moreBtnSelectedName = MORETEXT;
        private bool _securityManagerIsChecked;
        private Visibility _securityManagerVisible = Visibility.Collapsed;
        private Visibility _moreBtnVisibility;
        private bool _moreBtnIsSelected;
        private string _searchText;
        private ObservableCollection<SubscribePlanCountModel> _matchedSecurityList = new ObservableCollection<SubscribePlanCountModel>();
        private Visibility _securityListVisible;
        private Visibility _notFoundTipVisible = Visibility.Collapsed;
        private Visibility _notFindSubscribedPlanTipVisibility = Visibility.Collapsed;
        private Visibility _clearSearchTextIconVisibility = Visibility.Collapsed;

        public string CodeNameTitle
        {
            get
            {
                return _codeNameTitle;
            }
            set
            {
                OnPropertyChanged(value, ref _codeNameTitle);
            }
        }

        public bool SecurityManagerIsChecked
        {
            get
            {
                return _securityManagerIsChecked;
            }
            set
            {
                OnPropertyChanged(value, ref _securityManagerIsChecked);
            }
        }

        /// <summary>
        /// The collection setters here assign without a change notification, so views see content
        /// changes only through the collections' own events; this class clears and refills the
        /// lists in place rather than replacing them.
        /// </summary>
        public ObservableCollection<PeriodInfoModel> DisplayedPeriodList
        {
            get
            {
                return _displayedPeriodList;
            }

            set
            {
                _displayedPeriodList = value;
            }
        }

        public ObservableCollection<PeriodInfoModel> MorePeriodsList
        {
            get
            {
                return _morePeriodsList;
            }

            set
            {
                _morePeriodsList = value;
            }
        }

        public ObservableCollection<DrawLinePlanInfoModel> MyPlanList
        {
            get
            {
                return _myPlanList;
            }

            set
            {
                _myPlanList = value;
            }
        }

        public ObservableCollection<DrawLinePlanInfoModel> SubscribedPlanList
        {
            get
            {
                return _subscribedPlanList;
            }

            set
            {
                _subscribedPlanList = value;
            }
        }

        public ObservableCollection<DrawLinePlanInfoModel> RecommendPlanList
        {
            get
            {
                return _recommendPlanList;
            }

            set
            {
                _recommendPlanList = value;
            }
        }

        public string MoreBtnSelectedName
        {
            get
            {
                return _moreBtnSelectedName;
            }

            set
            {
                OnPropertyChanged(value, ref _moreBtnSelectedName);
            }
        }

        public Visibility MoreBtnVisibility
        {
            get
            {
                return _moreBtnVisibility;
            }

            set
            {
                OnPropertyChanged(value, ref _moreBtnVisibility);
            }
        }

        public bool MoreBtnIsSelected
        {
            get
            {
                return _moreBtnIsSelected;
            }

            set
            {
                OnPropertyChanged(value, ref _moreBtnIsSelected);
            }
        }

        public Visibility SecurityManagerVisible
        {
            get
            {
                return _securityManagerVisible;
            }

            set
            {
                OnPropertyChanged(value, ref _securityManagerVisible);
            }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                OnPropertyChanged(value, ref _searchText);
                // Every assignment, including the resets made when the security changes, re-runs
                // the filter, which does nothing while the search box is closed.
                this.OnSearchTextChanged(this._searchText);
            }
        }

        public ObservableCollection<SubscribePlanCountModel> MatchedSecurityList
        {
            get
            {
                return _matchedSecurityList;
            }

            set
            {
                _matchedSecurityList = value;
            }
        }

        public Visibility SecurityListVisible
        {
            get
            {
                return _securityListVisible;
            }

            set
            {
                OnPropertyChanged(value, ref _securityListVisible);
            }
        }

        public Visibility NotFoundTipVisible
        {
            get
            {
                return _notFoundTipVisible;
            }

            set
            {
                OnPropertyChanged(value, ref _notFoundTipVisible);
            }
        }

        public Visibility NotFindSubscribedPlanTipVisibility
        {
            get
            {
                return _notFindSubscribedPlanTipVisibility;
            }

            set
            {
                OnPropertyChanged(value, ref _notFindSubscribedPlanTipVisibility);
            }
        }

        public Visibility ClearSearchTextIconVisibility
        {
            get
            {
                return _clearSearchTextIconVisibility;
            }

            set
            {
                OnPropertyChanged(value, ref _clearSearchTextIconVisibility);
            }
        }

        public RelayCommand OpenSecurityManagerWindow { get; set; }
        public RelayCommand CloseSecurityManagerWindow { get; set; }
        public RelayCommand PeriodSelectedCommand { get; set; }
        public RelayCommand UseDrawLinePlanCommand { get; set; }
        public RelayCommand NoLongerSubscribePlanCommand { get; set; }
        public RelayCommand ViewPlanDetailPostCommand { get; set; }
        public RelayCommand ViewPlanUpdateCommand { get; set; }
        public RelayCommand SelectSecurityCommand { get; set; }
        public RelayCommand SubscribePlanCommand { get; set; }

        /// <summary>
        /// Wires the nine commands to private handlers; the async handlers return a Task that the
        /// command lambda drops, so their work carries on after the command returns.
        /// </summary>
        private PlanManagerVM()
        {
            this.PeriodSelectedCommand = new RelayCommand(null, (o) =>
            {
                this.PeriodSelecteChanged(o);
            });
            this.UseDrawLinePlanCommand = new RelayCommand(null, (o) =>
            {
                this.UseDrawLinePlan(o);
            });
            this.NoLongerSubscribePlanCommand = new RelayCommand(null, (o) =>
            {
                this.NoLongerSubscribePlanAsync(o);
            });
            this.ViewPlanDetailPostCommand = new RelayCommand(null, (o) =>
            {
                this.ViewPlanUpdate(o, false);
            });
            this.ViewPlanUpdateCommand = new RelayCommand(null, (o) =>
            {
                this.ViewPlanUpdate(o, true);
            });
            this.SelectSecurityCommand = new RelayCommand(null, (o) =>
            {
                this.SelectSecurity(o, true);
            });
            this.OpenSecurityManagerWindow = new RelayCommand(null, (o) =>
             {
                 this.ShowSecurityManagerWindow();
             });
            CloseSecurityManagerWindow = new RelayCommand(null, (o) =>
            {
                this.HideSecurityManagerWindow(false);
            });
            this.SubscribePlanCommand = new RelayCommand(null, (o) =>
            {
                this.SubscribeRecommendPlanAsync(o);
            });

        }

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each building one.
        /// </summary>
        public static PlanManagerVM GetInstance()
        {
            if (_planManagerVM == null)
            {
                lock (_locker)
                {
                    if (_planManagerVM == null)
                    {
                        _planManagerVM = new PlanManagerVM();
                    }
                }
            }
            return _planManagerVM;
        }

        /// <summary>
        /// 显示搜索股票窗口
        /// </summary>
        private async Task ShowSecurityManagerWindow()
        {
            // The open button acts as a toggle: a second press while the box is open closes it but
            // keeps the cached list and search text.
            if (SecurityManagerIsChecked)
            {
                this.HideSecurityManagerWindow(false);
            }
            else
            {
                SecurityManagerVisible = Visibility.Visible;
                
                SecurityListVisible = Visibility.Visible;
                // An empty cache means the list was never fetched or was cleared by a context
                // change, so it is requested before display.
                if (_allDrawLineSecurityList.Count == 0)
                {
                    this.MatchedSecurityList.Clear();

                    // 请求订阅用户的代码列表
                    await this.RequestSubscribedPlanSecurityListAsync();
                    if (_allDrawLineSecurityList != null && _allDrawLineSecurityList.Count > 0)
                    {
                        // The entry matching the chart's current code is flagged selected as the
                        // list is copied into the view collection.
                        foreach (var security in _allDrawLineSecurityList)
                        {
                            if (security.Code == this._currentCode)
                            {
                                security.SecuritySelected = true;
                            }
                            MatchedSecurityList.Add(security);
                        }
                    }
                    else
                    {
                        // An empty or failed reply shows the not-found tip in place of the list.
                        this.NotFoundTipVisible = Visibility.Visible;
                        this.SecurityListVisible = Visibility.Collapsed;
                    }
                }
                else
                {
                    // With the list already cached, only the highlight moves to the current code;
                    // the chart is not switched.
                    this.SelectSecurity(_currentCode, false);
                }
                // Set only after the request finishes, so OnSearchTextChanged stays inert during
                // the SearchText resets made inside the request.
                SecurityManagerIsChecked = true;
            }
        }

        /// <summary>
        /// 关闭股票搜索框
        /// </summary>
        /// <param name="clearSearchText"></param>
        private void HideSecurityManagerWindow(bool clearSearchText)
        {
            SecurityManagerIsChecked = false;
            SecurityManagerVisible = Visibility.Collapsed;
            SecurityListVisible = Visibility.Collapsed;
            // With false the cached list and query survive for the next opening; true also drops
            // the cache, so the next opening requests it afresh.
            if (clearSearchText)
            {
                this.MatchedSecurityList.Clear();
                this._allDrawLineSecurityList.Clear();
                this.SearchText = string.Empty;
                this.ClearSearchTextIconVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 周期改变
        /// </summary>
        /// <param name="o"></param>
        /// <param name="trigerEvent"></param>
        private void PeriodSelecteChanged(object o,bool trigerEvent = true)
        {
            // Only a boxed int is handled and any other argument is ignored. The main row is
            // checked first and every item's flag is rewritten, so only the matching item stays
            // selected there.
            if (o is int)
            {
                int periodID = (int)o;
                bool found = false;
                string periodName = string.Empty;

                foreach (var period in DisplayedPeriodList)
                {
                    if (period.PeriodID == periodID)
                    {
                        period.IsSelected = true;
                        periodName = period.PeriodName;
                        found = true;
                    }
                    else
                    {
                        period.IsSelected = false;
                    }
                }
                // A main-row match resets the overflow button to its default caption.
                if (found)
                {
                    MoreBtnIsSelected = false;
                    MoreBtnSelectedName = MORETEXT;

                    // 切换自选股放大窗口的周期
                    if (trigerEvent)
                    {
                        // trigerEvent is false when UpdatePlanInfo only syncs the highlight with
                        // the chart's own period, so the period is not pushed back to the chart.
                        this.ChangeSelectedChartPeriod(periodName, periodID);
                    }
                    return;
                }
                // An overflow match makes the button show that period's name as its caption; the
                // overflow items' own IsSelected flags are not changed here.
                foreach (var period in MorePeriodsList)
                {
                    if (period.PeriodID == periodID)
                    {
                        MoreBtnIsSelected = true;
                        MoreBtnSelectedName = period.PeriodName;
                        periodName = period.PeriodName;
                        found = true;
                        if (trigerEvent)
                        {
                            this.ChangeSelectedChartPeriod(periodName, periodID);
                        }
                        break;
                    }
                }
                // Unknown ID: the overflow highlight is cleared, and the first loop has already
                // set every main-row flag to false.
                if (!found)
                {
                    MoreBtnIsSelected = false;
                    MoreBtnSelectedName = MORETEXT;
                }
            }
        }

        /// <summary>
        /// 使用方案
        /// </summary>
        /// <param name="o"></param>
        private void UseDrawLinePlan(object o)
        {
            // Expects a boxed long share ID. Both lists are scanned in full, so the matching plan
            // in either list is flagged applied and every other plan in both lists is unflagged.
            if (o is long)
            {
                long shareID = (long)o;
                long planID = -1;
                bool foundPlan = false;

                // 本地方案中查找
                foreach (var plan in this.MyPlanList)
                {
                    if (plan.ShareID == shareID)
                    {
                        foundPlan = true;
                        plan.PlanApplied = true;
                        // The local entry's ShareID is LOCALPLANID, so applying it passes
                        // LOCALPLANID on as the plan ID.
                        planID = plan.ShareID;
                    }
                    else
                    {
                        plan.PlanApplied = false;
                    }
                }

                // 订阅方案中查找
                foreach (var plan in this.SubscribedPlanList)
                {
                    if (plan.ShareID == shareID)
                    {
                        plan.PlanApplied = true;
                        planID = plan.ShareID;
                        foundPlan = true;
                    }
                    else
                    {
                        plan.PlanApplied = false;
                    }
                }
                // When the ID is in neither list, nothing changes on the chart, although the loops
                // above have already cleared every applied flag.
                if (foundPlan)
                {
                    DrawlineCbasControl.SendActionInPage(new string[] { "画线", "方案管理", "切换方案" });
                    this._currentAppliedID = shareID;

                    // Any unfinished line on the current chart is removed before the plan is
                    // applied.
                    if (DrawlineManager.GetInstance().CurrentFunc != null)
                    {
                        DrawlineManager.GetInstance().CurrentFunc.RemoveUnfinishedLine();
                    }
                    DrawlinePlanShareManager.GetInstance().ApplyDrawlinePlan(planID, _currentMarket, this._currentCode, this._currentPeriodID);
                }
            }
        }

        /// <summary>
        /// 查看订阅方案详情或者最新帖子
        /// </summary>
        /// <param name="o"></param>
        private void ViewPlanUpdate(object o, bool viewLatestPost)
        {
            // Looks up the plan's post ID, owner and latest share ID, first among subscribed plans
            // and then among recommended ones; the loops do not break, so the last match in a list
            // wins.
            if (o is long)
            {
                long shareID = (long)o;
                try
                {
                    long postID = -1;
                    long latestShareID = -1;
                    long userID = -1;
                    bool foundPlan = false;
                    foreach (var plan in this.SubscribedPlanList)
                    {
                        if (plan.ShareID == shareID)
                        {
                            postID = plan.PostID;
                            userID = plan.UserID;
                            latestShareID = plan.LatestShareID;
                            foundPlan = true;
                        }
                    }
                    // 在推荐列表中查找
                    if (!foundPlan)
                    {
                        foreach (var plan in this.RecommendPlanList)
                        {
                            if (plan.ShareID == shareID)
                            {
                                postID = plan.PostID;
                                userID = plan.UserID;
                                latestShareID = plan.LatestShareID;
                                foundPlan = true;
                            }
                        }
                    }

                    // The post task is not awaited, so failures after its first await stay in that
                    // task and do not reach the catch below.
                    if (foundPlan)
                    {
                        // 打开帖子详情
                        this.ViewPostDetailAsync(viewLatestPost, postID, latestShareID, userID);
                    }
                }
                catch (Exception ex)
                {
                    // Lookup errors are logged with the share ID and reported; nothing is shown to
                    // the user.
                    LogHelper.Quote.LogError($"View plan post detail error! shareID = {shareID}, error={ex.ToString()}");
                    DrawLineToolInit.Instance.UploadException("画线", "分享", ex);
                }
            }
        }

        /// <summary>
        /// 查看订阅方案详情或者最新帖子
        /// </summary>
        /// <param name="o"></param>
        private async Task ViewPostDetailAsync(bool viewLatestPost, long postID, long latestShareID, long userID)
        {
            // viewLatestPost asks the server for the post of the plan's latest share (share_id and
            // userid in the query) and opens that post's pid; otherwise the post ID already stored
            // on the plan is opened directly.
            if (viewLatestPost)
            {
                string query = $"share_id={latestShareID}&userid={userID}";
                string resString = await DrawlineUtil.DrawlineHttpCommonRequestAsync(
                    IDrawLineHttpHelper.HttpMethod.GET, "GetSharePostInfoUrl",
                    "application/x-www-form-urlencoded",string.Empty, query);
                if (!string.IsNullOrEmpty(resString))
                {
                    GetSharedPostInfoResponseModel postInfoReplyModel = JsonHelper.DeserializeObjectByString<GetSharedPostInfoResponseModel>(resString);
                    // Code 0 marks success; any other code is only logged and no window opens.
                    if (postInfoReplyModel.Code == 0)
                    {
                        LogHelper.Quote.LogWhenInnerUser("Get Shared Post Information data success!");

                        // 打开帖子详情
                        long pid = postInfoReplyModel.Data.Post.Pid;
                        string postQuery = $"pid={pid}&source=2";
                        DrawLineToolInit.Instance.DrawLinePlanShare.OpenWebDialogWindow("正文", "OpenPostDetailUrl", postQuery);
                    }
                    else
                    {
                        LogHelper.Quote.LogError($"Get Shared Post Information data error! Code = {postInfoReplyModel.Code}");
                    }
                }
            }
            else
            {
                // 打开帖子详情
                string postQuery = $"pid={postID}&source=2";
                DrawLineToolInit.Instance.DrawLinePlanShare.OpenWebDialogWindow("正文", "OpenPostDetailUrl", postQuery);
            }
        }

        /// <summary>
        /// 在前景色中选择代码切换切换图形显示
        /// </summary>
        /// <param name="o"></param>
        /// <param name="updateSecurity"></param>
        private void SelectSecurity(object o, bool updateSecurity)
        {
            // Non-string arguments are ignored. With updateSecurity true the loop stops at the
            // first match and switches the chart, which also closes the search box and clears its
            // cache; with false it only rewrites every entry's highlight.
            string code = o as string;
            if (code != null)
            {
                for (int k = 0; k < MatchedSecurityList.Count; k++)
                {
                    var security = MatchedSecurityList[k];
                    if (security.Code == code)
                    {
                        security.SecuritySelected = true;
                        if (updateSecurity)
                        {
                            this.ChangeSelectedChartSecurity(security.Market, security.Code);
                            return;
                        }
                    }
                    else
                    {
                        security.SecuritySelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// 订阅推荐方案
        /// </summary>
        private async Task SubscribeRecommendPlanAsync(object o)
        {
            if (o is long)
            {
                long shareID = (long)o;
                // Only the first recommended plan with this share ID is handled; the method
                // returns after it whether or not later entries share the ID.
                DrawlineCbasControl.SendActionInPage(new string[] { "画线", "方案管理", "订阅方案" });
                foreach (DrawLinePlanInfoModel plan in RecommendPlanList)
                {
                    if (plan.ShareID == shareID)
                    {
                        bool isSubscribed = false;
                        long cancelShareID = -1;
                        // 如果方案是新增方案，但是位于画线周期和代码的一致，需要增加提示替换用户本地当前使用的方案。
                        if (plan.PeriodID == _currentPeriodID && plan.Code == _currentCode)
                        {
                            if (this.ConfirmUpdateSubscribedPlan(plan, out cancelShareID))
                            {
                                isSubscribed = await this.SubscribePlanReuqestAsync(shareID, plan.UserID);
                            }
                        }
                        else
                        {
                            isSubscribed = await this.SubscribePlanReuqestAsync(shareID, plan.UserID);
                        }
                        // A declined prompt or a failed request stops here without touching any
                        // list.
                        if (!isSubscribed)
                        {
                            break;
                        }

                        // List and model updates run through the dispatcher, which executes them
                        // on the UI thread that owns the bound collections.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            plan.IsRecommendPlanSubscribed = true;
                            // Only a plan for the current code and period is added to the
                            // subscribed list, which was requested for that context; other plans
                            // only get the subscribed flag.
                            if (plan.PeriodID == _currentPeriodID && plan.Code == _currentCode)
                            {
                                // Copies the recommended entry into a subscribed-style entry
                                // (unsubscribe button shown, post time as content), reloading both
                                // images and falling back to the shared avatar when the avatar
                                // file is missing.
                                DrawLinePlanInfoModel plainInfoModel = new DrawLinePlanInfoModel();
                                plainInfoModel.PlanID = plan.PlanID;
                                plainInfoModel.EndTime = plan.EndTime;
                                plainInfoModel.HeadPicture = plan.HeadPicture;
                                plainInfoModel.HeadPictureAddress = plan.HeadPictureAddress;
                                if (!File.Exists(plainInfoModel.HeadPictureAddress))
                                {
                                    plainInfoModel.HeadPictureAddress = _backUpAvatarAddress;
                                }
                                plainInfoModel.HeadPicture = DrawlineUtil.GetBitmapImageFromFile(plainInfoModel.HeadPictureAddress);
                                plainInfoModel.LocalPicture = plan.LocalPicture;
                                plainInfoModel.PictureLocalAddress = plan.PictureLocalAddress;
                                plainInfoModel.LocalPicture = DrawlineUtil.GetBitmapImageFromFile(plainInfoModel.PictureLocalAddress);
                                plainInfoModel.PostID = plan.PostID;
                                plainInfoModel.SecurityInfo = plan.SecurityInfo;
                                plainInfoModel.ShareID = plan.ShareID;
                                plainInfoModel.LatestShareID = plan.LatestShareID;
                                plainInfoModel.NickName = plan.NickName;
                                plainInfoModel.NoLongerSubscribeVisible = true;
                                plainInfoModel.StartTime = plan.StartTime;
                                plainInfoModel.Title = plan.Title;
                                plainInfoModel.Content = plan.PostTime;
                                plainInfoModel.UserID = plan.UserID;
                                plainInfoModel.PeriodID = plan.PeriodID;
                                // Inserted at index 0 so the new subscription is listed first.
                                SubscribedPlanList.Insert(0, plainInfoModel);

                                // For a replaced plan: its recommendation is unflagged and it is
                                // dropped from the subscribed list; if it was the plan in use, the
                                // new plan is applied in its place so the chart keeps a subscribed
                                // plan.
                                if (cancelShareID != -1)
                                {
                                    foreach (var recommendPlan in RecommendPlanList)
                                    {
                                        if (recommendPlan.ShareID == cancelShareID)
                                        {
                                            recommendPlan.IsRecommendPlanSubscribed = false;
                                            break;
                                        }
                                    }
                                    DrawLinePlanInfoModel removedPlan = this.SubscribedPlanList.First(x => x.ShareID == cancelShareID);
                                    if (removedPlan != null)
                                    {
                                        SubscribedPlanList.Remove(removedPlan);
                                        if (removedPlan.PlanApplied)
                                        {
                                            this._currentAppliedID = shareID;
                                            plainInfoModel.PlanApplied = true;
                                            DrawlinePlanShareManager.GetInstance().ApplyDrawlinePlan(shareID, this._currentMarket, this._currentCode, this._currentPeriodID);
                                        }
                                    }
                                }
                            }
                        });
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化本地方案
        /// </summary>
        /// <param name="localPlanPic"></param>
        private void InitLocalPlan(BitmapImage localPlanPic)
        {
            // Rebuilds MyPlanList as one entry for the user's own drawing. PlanID and ShareID both
            // carry LOCALPLANID, so the apply and select code can treat it like a shared plan, and
            // it is flagged applied only when no shared plan is in use.
            MyPlanList.Clear();
            DrawLinePlanInfoModel plan = new DrawLinePlanInfoModel();
            plan.PlanID = DrawlinePlanShareManager.LOCALPLANID;
            plan.LocalPicture = localPlanPic;
            plan.Title = "我的画线";
            plan.ShareID = DrawlinePlanShareManager.LOCALPLANID;
            plan.PlanApplied = this._currentAppliedID == DrawlinePlanShareManager.LOCALPLANID;
            plan.HadUpdate = false;
            plan.NoLongerSubscribeVisible = false;
            plan.BottomInfoVisibility = Visibility.Collapsed;
            plan.IsRecommendPlan = false;
            plan.ContentVisibility = Visibility.Collapsed;
            MyPlanList.Add(plan);
        }

        /// <summary>
        /// 确认更新订阅的方案
        /// </summary>
        /// <param name="plan"></param>
        /// <param name="cancelShareID"></param>
        /// <returns></returns>
        private bool ConfirmUpdateSubscribedPlan(DrawLinePlanInfoModel plan, out long cancelShareID)
        {
            // Returns true with cancelShareID -1 when no subscribed plan has the same
            // LatestShareID. On a match the user is prompted, and cancelShareID gets that plan's
            // ShareID even if the user declines. Example: a subscribed plan with ShareID 10 and
            // LatestShareID 12, against a recommended plan with LatestShareID 12, gives a prompt
            // and cancelShareID 10.
            bool isSubscribed = true;
            cancelShareID = -1;
            foreach (var subscribedPlan in this.SubscribedPlanList)
            {
                if (subscribedPlan.LatestShareID == plan.LatestShareID)
                {
                    // 提示是否顶替老的方案
                    isSubscribed = DrawLineToolInit.Instance.ShowNotifyBox("是否替换方案" + subscribedPlan.Title + "？",
                      "确定", "取消");
                    cancelShareID = subscribedPlan.ShareID;
                    break;
                }
            }
            return isSubscribed;
        }

        /// <summary>
        /// 切换当前使用的方案对应的周期
        /// </summary>
        /// <param name="code"></param>
        /// <param name="periodID"></param>
        private void ChangeSelectedChartPeriod(string name, int periodID)
        {
            // Does nothing without a current chart. When the ID passes one of the week, month or
            // year tests below, it is lowered by one before being passed with the name to the
            // chart's SetOwnerPeriod.
            if (DrawlineManager.GetInstance().CurrentFunc != null)
            {
                if (periodID -1 == DrawlineConfigSetting.WEEKPERIODID || periodID == DrawlineConfigSetting.MONTHPERIODID || periodID == DrawlineConfigSetting.YEARPERIODID)
                {
                    periodID--;
                }
                DrawlineManager.GetInstance().CurrentFunc.SetOwnerPeriod(name, periodID);
            }
        }

        /// <summary>
        /// 切换当前放大窗口中对应的选中股票
        /// </summary>
        /// <param name="code"></param>
        private void ChangeSelectedChartSecurity(string market, string code)
        {
            // Does nothing without a current chart; otherwise it closes the search box, clearing
            // its cache and text, before telling the chart to show the chosen security.
            if (DrawlineManager.GetInstance().CurrentFunc != null)
            {
                Security newSecurity = new Security(market, code);
                this.HideSecurityManagerWindow(true);
                DrawlineManager.GetInstance().CurrentFunc.SetOwnerSecurity(newSecurity);
            }
        }

        /// <summary>
        /// 初始化订阅的方案信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private async Task<DrawLinePlanInfoModel> InitsubscribePlanInfoAsync(SubscribedPlanResponseData data, string market, string code, long appliedPlanShareID)
        {
            // Builds a subscribed-list entry from one server record. Preview and avatar images are
            // cached in the market_code folder as {shareID}.png and {shareID}_avator.png and are
            // downloaded only when absent, so later refreshes read them from disk.
            DrawLinePlanInfoModel plan = new DrawLinePlanInfoModel();
            plan.PlanID = data.PlanID;
            string pictureLocalAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{data.ShareID}.png";
            if (!File.Exists(pictureLocalAddress))
            {
                await DrawlineUtil.DownloadImageAsync(data.PictureAddress, pictureLocalAddress);
            }
            plan.PictureLocalAddress = pictureLocalAddress;
            plan.LocalPicture = DrawlineUtil.GetBitmapImageFromFile(pictureLocalAddress);
            plan.Title = data.Title;
            plan.ShareID = data.ShareID;
            // The entry takes the context's period rather than one from the record, because the
            // list was requested for that period.
            plan.PeriodID = _currentPeriodID;
            plan.PostID = data.PID;
            // The entry is flagged applied if it matches the passed share ID or, further down, the
            // current applied ID.
            if (appliedPlanShareID == data.ShareID)
            {
                plan.PlanApplied = true;
            }
            // A live plan whose latest share differs has a newer version: ShareID 10 with
            // LatestShareID 12 sets HadUpdate, while a deleted plan is left without the update
            // mark.
            if (!data.Deleted && data.LatestShareID != data.ShareID)
            {
                plan.HadUpdate = true;
            }
            plan.LatestShareID = data.LatestShareID;
            plan.HeadPictureAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{data.ShareID}_avator.png";
            if (!File.Exists(plan.HeadPictureAddress))
            {
                bool res = await DrawlineUtil.DownloadImageAsync(data.Avatar, plan.HeadPictureAddress);
                if (res)
                {
                    plan.HeadPictureAddress = _backUpAvatarAddress;
                }
            }
            plan.HeadPicture = DrawlineUtil.GetBitmapImageFromFile(plan.HeadPictureAddress);
            plan.UserID = data.UserID;
            plan.NickName = data.Nickname;
            plan.StartTime = data.StartTime;
            plan.EndTime = data.EndTime;
            plan.Deleted = data.Deleted;
            plan.PostTime = DrawlineUtil.ConvertToDateTime(data.PostTime, "yyyy-MM-dd");
            plan.Content = plan.PostTime;
            plan.NoLongerSubscribeVisible = true;
            if (plan.ShareID == this._currentAppliedID)
            {
                plan.PlanApplied = true;
            }
            // Marks the matching recommendation as subscribed so the two lists agree; this covers
            // recommendations already loaded, and recommendations loaded later check the
            // subscribed list themselves.
            foreach (var recommendPlan in RecommendPlanList)
            {
                if (recommendPlan.ShareID == plan.ShareID)
                {
                    recommendPlan.IsRecommendPlanSubscribed = true;
                    break;
                }
            }
            return plan;
        }

        /// <summary>
        /// 初始化推荐的方案信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private async Task<DrawLinePlanInfoModel> InitRecommendPlanInfoAsync(SharePlanRecommendModel data,string market,string code)
        {
            // IDs arrive as strings, and TryParse leaves 0 for any that fail, so an unparsable
            // share ID becomes share ID 0 with cache file 0.png.
            DrawLinePlanInfoModel plan = new DrawLinePlanInfoModel();
            long.TryParse(data.Share.PlanID, out long planID);
            plan.PlanID = planID;
            plan.Title = data.Post.Title;
            // Post HTML is flattened by ReplaceHTMLEmoJiFace before display.
            plan.Content = this.ReplaceHTMLEmoJiFace(data.Post.Content);
            long.TryParse(data.Share.ShareID, out long shareID);
            plan.ShareID = shareID;
            long.TryParse(data.Share.LatestShareID, out long latestShareID);
            plan.LatestShareID = latestShareID;
            plan.Code = data.Share.Code;
            plan.PeriodID = data.Share.Period;
            string pictureLocalAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{shareID}.png";
            if (!File.Exists(pictureLocalAddress))
            {
                await DrawlineUtil.DownloadImageAsync(data.Share.ImageUrl, pictureLocalAddress);
            }
            plan.PictureLocalAddress = pictureLocalAddress;
            plan.LocalPicture = DrawlineUtil.GetBitmapImageFromFile(pictureLocalAddress);
            plan.PostID = data.Post.Pid;
            plan.PostTime = DrawlineUtil.ConvertToDateTime(data.Post.TimeStamp, "yyyy-MM-dd");
            plan.HeadPictureAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{shareID}_avator.png";
            if (!File.Exists(plan.HeadPictureAddress))
            {
                bool res = await DrawlineUtil.DownloadImageAsync(data.User.Avatar, plan.HeadPictureAddress);
                if (res)
                {
                    plan.HeadPictureAddress = _backUpAvatarAddress;
                }
            }
            plan.HeadPicture = DrawlineUtil.GetBitmapImageFromFile(plan.HeadPictureAddress);
            plan.NickName = data.User.NickName;
            // The caption joins the security name and the period name with two spaces.
            plan.SecurityInfo = data.Share.CodeName +"  "+ data.Share.PeriodName;
            plan.IsRecommendPlan = true;
            plan.NoLongerSubscribeVisible = false;
            plan.BottomInfoVisibility = Visibility.Collapsed;
            // 检查订阅的方案中是否有包含该方案
            foreach (DrawLinePlanInfoModel subscribedplan in this.SubscribedPlanList)
            {
                if (subscribedplan.ShareID == plan.ShareID)
                {
                    plan.IsRecommendPlanSubscribed = true;
                    break;
                }
            }
            return plan;
        }

        private string ReplaceHTMLEmoJiFace(string content)
        {
            // Replaces every tag that carries a title attribute with that title's text and leaves
            // other tags and text unchanged, e.g. ok <img src="a.png" title="[smile]"> go becomes
            // ok [smile] go. Null content makes Regex.Replace throw ArgumentNullException.
            Regex regex = new Regex("<[^<>]*?title=\"([^\"]*)\"[^<>]*>");
            return regex.Replace(content, "$1"); //适用于替换重复的内部带正则表达式的情况  
        }

        /// <summary>
        /// 取消订阅方案
        /// </summary>
        /// <param name="shareID"></param>
        private void CancelSubscribePlan(long shareID)
        {
            // Runs only for a share still in the subscribed list; it resets the search cache and
            // text, so the security list is fetched again on the next opening.
            var plan = this.SubscribedPlanList.Where(x => x.ShareID == shareID).FirstOrDefault();
            if (plan != null)
            {
                // 清空搜索框
                this._allDrawLineSecurityList.Clear();
                SearchText = string.Empty;
                ClearSearchTextIconVisibility = Visibility.Collapsed;
                // DeletePlanFile removes the entry from the list; the local variable still holds
                // the entry, so its PlanApplied flag can be read afterwards.
                this.DeletePlanFile(shareID);
                // If the cancelled plan was in use, the context falls back to the local plan:
                // LOCALPLANID is persisted for this market, code and period, and each chart
                // showing that context reloads its drawings.
                if (plan.PlanApplied)
                {
                    this._currentAppliedID = DrawlinePlanShareManager.LOCALPLANID;
                    DrawlinePlanShareManager.GetInstance().SaveAppliedPlanSharedID(this._currentMarket, this._currentCode, this._currentPeriodID, DrawlinePlanShareManager.LOCALPLANID.ToString());
                    // 清除放大窗口中的方案
                    foreach (var chart in DrawlineManager.GetInstance().DrawLineChartFunctions)
                    {
                        string market = chart.CurrentSecurity.Market.ToString();
                        string code = chart.CurrentSecurity.Code.ToString();
                        string periodID = chart.GetPeriodID(true);
                        if (market == this._currentMarket && code == this._currentCode && periodID == this._currentPeriodID)
                        {
                            var cycleID = IndicatorKeyHelper.GetInditorID(chart.IsCandle(), chart.IndicatorKey);
                            chart.AppliedPlanShareID = DrawlinePlanShareManager.LOCALPLANID;
                            chart.StartLoadDrawlineDataAsync();
                        }
                    }
                    // 取消小窗口中的应用方案
                    foreach (var myPlan in this.MyPlanList)
                    {
                        // MyPlanList holds only the local entry, so this marks the local plan as
                        // the one applied.
                        myPlan.PlanApplied = true;
                    }
                }
            }
        }

        /// <summary>
        /// 搜索关键字变化
        /// </summary>
        /// <param name="text"></param>
        private void OnSearchTextChanged(string text)
        {
            // Ignored while the search box is closed. Non-empty text is trimmed and uppercased,
            // then matched against the uppercased code, the name, or the uppercased
            // GetFirstPinYinSpell string of the name; e.g. " 60 " becomes "60" and matches code
            // 600000.
            if (SecurityManagerIsChecked)
            {
                MatchedSecurityList.Clear();
                if (!string.IsNullOrEmpty(text))
                {
                    ClearSearchTextIconVisibility = Visibility.Visible;
                    text = text.Trim().ToUpper();
                    foreach (var security in this._allDrawLineSecurityList)
                    {
                        if (security.Code.ToUpper().Contains(text) || security.CodeName.Contains(text))
                        {
                            MatchedSecurityList.Add(security);
                        }
                        else
                        {
                            string haxPy = DrawLineToolInit.Instance.GetFirstPinYinSpell(security.CodeName).ToUpper();
                            if (haxPy.Contains(text))
                            {
                                MatchedSecurityList.Add(security);
                            }
                        }
                    }
                    // No match shows the not-found tip in place of an empty list.
                    if (MatchedSecurityList.Count == 0)
                    {
                        this.NotFoundTipVisible = Visibility.Visible;
                        this.SecurityListVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        this.NotFoundTipVisible = Visibility.Collapsed;
                        this.SecurityListVisible = Visibility.Visible;
                    }
                }
                else
                {
                    // Empty text restores the whole cached list, or shows the tip when the cache
                    // is empty.
                    ClearSearchTextIconVisibility = Visibility.Collapsed;
                    if (this._allDrawLineSecurityList.Count == 0)
                    {
                        this.NotFoundTipVisible = Visibility.Visible;
                        this.SecurityListVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        this.NotFoundTipVisible = Visibility.Collapsed;
                        this.SecurityListVisible = Visibility.Visible;
                        MatchedSecurityList.Clear();
                        foreach (var security in this._allDrawLineSecurityList)
                        {
                            MatchedSecurityList.Add(security);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新方案管理信息
        /// </summary>
        /// <param name="func"></param>
        /// <param name="forceUpdate"></param>
        private void UpdatePlanInfo(DrawLineChartFunction func, bool forceUpdate)
        {
            // 收起搜索监理窗口
            SecurityManagerIsChecked = false;
            // Runs on the UI thread after InitPlanManager's delay. It closes the search box, then
            // compares the chart's context with the stored one before overwriting it.
            SecurityManagerVisible = Visibility.Collapsed;
            this.NotFoundTipVisible = Visibility.Collapsed;

            string market = func.CurrentSecurity.Market.ToString();
            string code = func.CurrentSecurity.Code.ToString();
            string periodID = func.GetPeriodID(true);

            // 从配置文件中取本地方案
            long shareID = DrawlinePlanShareManager.GetInstance().GetAppliedPlanShareID(market, code, periodID);

            // 需要更新订阅方案
            bool needUpdate = false;
            // Local and subscribed plans are rebuilt when forced, or when the market, code, period
            // or persisted applied share ID differs; e.g. moving a chart to another period of the
            // same code triggers a rebuild.
            if (forceUpdate || market != _currentMarket || code != _currentCode || periodID != _currentPeriodID || shareID != _currentAppliedID)
            {
                needUpdate = true;
            }

            
            bool refreshSearchList = false;
            // The recommendation list and the title depend only on the security, so they refresh
            // only when forced or when the security object differs; the search cache and text are
            // reset in the same cases.
            if (forceUpdate || this._currentSecuity == null || func.CurrentSecurity != this._currentSecuity)
            {
                this._allDrawLineSecurityList.Clear();
                // 清空搜索框
                SearchText = string.Empty;
                ClearSearchTextIconVisibility = Visibility.Collapsed;
                refreshSearchList = true;
            }
            // These fields are stored before InitSelectedPeriods and PeriodSelecteChanged read
            // _currentSecuity and _currentPeriodID. Market and code are stored only after the
            // period block, which still needs the old market for its comparison.
            this._currentSecuity = func.CurrentSecurity;
            this._currentAppliedID = shareID;
            this._currentPeriodID = periodID;

            // 刷新周期
            if (DisplayedPeriodList.Count == 0)
            {
                this.InitSelectedPeriods();
            }
            else
            {
                if (func.CurrentSecurity.Market.ToString() != this._currentMarket)
                {
                    this.InitSelectedPeriods();
                }
                else
                {
                    // With the same market, the period lists are kept and only the highlight
                    // moves, without calling back into the chart; int.Parse throws FormatException
                    // if the chart's period ID is not numeric.
                    int periodIDInt = int.Parse(this._currentPeriodID);
                    this.PeriodSelecteChanged(periodIDInt,false);
                }
            }

            this._currentMarket = market;
            this._currentCode = code;

            if (needUpdate)
            {
                // 初始化本地方案
                string appliedPlanPictureAddress = DrawlinePlanShareManager.GetInstance().GetSharedPlanFilePath(this._currentMarket,
                    this._currentCode, this._currentPeriodID, string.Empty, "Local", "png");
                // The chart is screenshotted to the local image file only while the local plan is
                // in use, that is, when the chart shows the user's own drawing.
                if (this._currentAppliedID == DrawlinePlanShareManager.LOCALPLANID)
                {
                    // 截图只在服务器拉去代码为空的情况下(客户端以前的版本老缓存数据删除，兼容服务器不存在问题)
                    string folderPath = DrawlinePlanShareManager.GetInstance().GetSecurityFolderPath(_currentMarket, _currentCode);
                    string filename = DrawlinePlanShareManager.GetInstance().GetSharedPlanFileName(_currentPeriodID, string.Empty,
                          "Local", "png");
                    
                    func.ScreenShot(folderPath,filename);
                }

                // The local image is read back from the path the screenshot is written to.
                BitmapImage localBitmap = DrawlineUtil.GetBitmapImageFromFile(appliedPlanPictureAddress);
                // The subscribed plans are requested without awaiting, so this method returns
                // while the reply is pending.
                this.InitLocalPlan(localBitmap);
                // 请求订阅方案列表
                this.RequestSubscribedPlanInfoAsync();
            }


            // 请求推荐方案列表
            if (refreshSearchList)
            {
                // Recommendations and title are also requested without awaiting, and they run
                // alongside the subscribed-plan request.
                this.RequestRecommendPlanInfoAsync();
                this.UpdateCodeNameAsync();
            }
        }

        private async Task UpdateCodeNameAsync() 
        {
            // The title shows the name in parentheses, e.g. a name ABC gives (ABC), and an empty
            // or null name clears it; nothing changes when DrawLinePlanShare is null.
            if (DrawLineToolInit.Instance.DrawLinePlanShare != null)
            {
                string securityName = await DrawLineToolInit.Instance.DrawLinePlanShare.GetSecurityNameAsync(this._currentSecuity);
                if (string.IsNullOrEmpty(securityName))
                {
                    CodeNameTitle = string.Empty;
                }
                else
                {
                    CodeNameTitle = "(" + securityName + ")";
                }
            }
        }

        /// <summary>
        /// 更新本地应用的方案
        /// </summary>
        private void UpdateLocalAndSubcribedPlans()
        {
            // 获取选择的方案ID
            var shareID = DrawlinePlanShareManager.GetInstance().GetAppliedPlanShareID(this._currentMarket, this._currentCode, this._currentPeriodID);
            // Reloads the applied share ID persisted for the stored market, code and period, so
            // callers must set those fields first, as SetNewSecurity and SetPeriod do.
            this._currentAppliedID = shareID;

            // 更新本地方案的截图
            string localFilePath = DrawlinePlanShareManager.GetInstance().GetSharedPlanFilePath(this._currentMarket, this._currentCode,
                this._currentPeriodID, string.Empty, "Local", "png");
            // With the local plan in use and a grid known, the grid is screenshotted to the local
            // image path and that bitmap is used; otherwise the existing file is loaded.
            if (this._currentAppliedID == DrawlinePlanShareManager.LOCALPLANID && this._cutGrid != null)
            {
                BitmapImage localBitmap = DrawlineUtil.ScreenShot(DrawlinePlanShareManager.GetInstance().GetSecurityFolderPath(this._currentMarket, this._currentCode),
                    localFilePath, this._cutGrid);
                this.InitLocalPlan(localBitmap);
            }
            else
            {
                BitmapImage localBitmap = DrawlineUtil.GetBitmapImageFromFile(localFilePath);
                this.InitLocalPlan(localBitmap);
            }


            // 重新请求订阅方案
            this.RequestSubscribedPlanInfoAsync();
        }

        /// <summary>
        /// 初始化方案管理
        /// </summary>
        /// <param name="func"></param>
        /// <param name="forceUpdate"></param>
        public void InitPlanManager(DrawLineChartFunction func, bool forceUpdate)
        {
            try
            {
                // Returns early when there is no chart, security or data provider. The 200 ms
                // delay debounces bursts: each call cancels the previous source, and the
                // continuation is skipped when its token is cancelled before it starts.
                if (func == null || func.CurrentSecurity == null || func.DataProvider == null)
                {
                    return;
                }
                if (this._UpdateCancellationTokenSource != null)
                {
                    this._UpdateCancellationTokenSource.Cancel();
                }
                this._UpdateCancellationTokenSource = new CancellationTokenSource();
                Task.Delay(200).ContinueWith(task =>
                {
                    if (!this._UpdateCancellationTokenSource.IsCancellationRequested)
                    {
                        // The continuation may run off the UI thread, so UpdatePlanInfo is
                        // marshalled to the UI thread with Dispatcher.Invoke.
                        Application.Current.Dispatcher.Invoke(async () =>
                        {
                            this.UpdatePlanInfo(func, forceUpdate);
                        });
                    }
                }, this._UpdateCancellationTokenSource.Token);  
            }
            catch (Exception ex)
            {
                // Only errors raised while scheduling are caught here; errors inside the delayed
                // update do not reach this catch.
                LogHelper.Quote.LogError("Share plan manager init error! Code = " + func.CurrentSecurity.Code.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "分享", ex);
            }
        }

        /// <summary>
        /// 初始化订阅周期
        /// </summary>
        public void InitSelectedPeriods()
        {
            // Needs _currentSecuity, because the period set comes from the configuration for its
            // market, and marks the period equal to _currentPeriodID. A null list from the
            // configuration leaves both lists unchanged.
            if (_currentSecuity == null)
            {
                return;
            }

            var selectedPeriodList = DrawLineToolInit.Instance.GetSelectedPeriodsList(_currentSecuity.Market);
            if (selectedPeriodList != null)
            {
                DisplayedPeriodList.Clear();
                MorePeriodsList.Clear();

                MoreBtnIsSelected = false;
                MoreBtnSelectedName = MORETEXT;

                int itemIndex = 0;
                foreach (var period in selectedPeriodList)
                {
                    PeriodInfoModel periodModel = new PeriodInfoModel
                    {
                        PeriodName = period.PeriodName,
                        PeriodID = period.PeriodID
                    };

                    // Indices above DISPLAYITEMMAXCOUNT go to the overflow. With nine periods,
                    // indices 0 to 6 fill the main row and 7 and 8 the overflow; if the current
                    // period is at index 8, the overflow button shows its name.
                    if (itemIndex > DISPLAYITEMMAXCOUNT)
                    {
                        if (period.PeriodID.ToString() == _currentPeriodID)
                        {
                            periodModel.IsSelected = true;
                            this.MoreBtnIsSelected = true;
                            this.MoreBtnSelectedName = period.PeriodName;
                        }
                        MorePeriodsList.Add(periodModel);
                    }
                    else
                    {
                        if (period.PeriodID.ToString() == _currentPeriodID)
                        {
                            periodModel.IsSelected = true;
                        }
                        DisplayedPeriodList.Add(periodModel);
                    }
                    ++itemIndex;
                }
                // The overflow button is shown only when something overflowed; with five periods
                // it is hidden.
                if (MorePeriodsList.Count == 0)
                {
                    this.MoreBtnVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.MoreBtnVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 设置新的证券代码
        /// </summary>
        /// <param name="security"></param>
        public void SetNewSecurity(Security security, int periodID, Grid grid)
        {
            // Debounced by 400 ms on the shared source. The continuation stores security, code,
            // grid and period before the cancellation check. On the UI thread it then rebuilds the
            // periods when the market changed, resets the search, and refreshes the local,
            // subscribed and recommended plans and the title.
            if (this._UpdateCancellationTokenSource != null)
            {
                this._UpdateCancellationTokenSource.Cancel();
            }
            this._UpdateCancellationTokenSource = new CancellationTokenSource();
            Task.Delay(400).ContinueWith(task =>
            {
                this._currentSecuity = security;
                this._currentCode = security.Code.ToString();
                this._cutGrid = grid;
                this._currentPeriodID = periodID.ToString();
                if (!this._UpdateCancellationTokenSource.IsCancellationRequested)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The market is updated before InitSelectedPeriods, which reads the
                        // _currentSecuity and _currentPeriodID stored above.
                        if (security.Market.ToString() != this._currentMarket)
                        {
                            this._currentMarket = security.Market.ToString();
                            this.InitSelectedPeriods();
                        }

                        this._allDrawLineSecurityList.Clear();
                        // 清空搜索框
                        SearchText = string.Empty;
                        ClearSearchTextIconVisibility = Visibility.Collapsed;

                        this.UpdateLocalAndSubcribedPlans();
                        this.RequestRecommendPlanInfoAsync();
                        this.UpdateCodeNameAsync();
                    });
                }
            }, this._UpdateCancellationTokenSource.Token);
        }

        /// <summary>
        /// 设置新的周期
        /// </summary>
        /// <param name="security"></param>
        /// <param name="periodID"></param>
        public void SetPeriod(Security security,int periodID,Grid grid)
        {
            // Only a period change for the security already shown is handled; the comparison uses
            // Security's != operator.
            if (security != this._currentSecuity)
            {
                return;
            }
            if (this._UpdateCancellationTokenSource != null)
            {
                this._UpdateCancellationTokenSource.Cancel();
            }
            this._UpdateCancellationTokenSource = new CancellationTokenSource();  
            Task.Delay(400).ContinueWith(task =>
            {
                // The highlight is moved before the cancellation check, and lastSelectedModel
                // remembers the previously selected item.
                bool findPeriod = false;
                this._currentSecuity = security;
                if (security.Market.ToString() != this._currentMarket)
                {
                    this.InitSelectedPeriods();
                }

                PeriodInfoModel lastSelectedModel = null;
                foreach (var model in DisplayedPeriodList)
                {
                    if (model.PeriodID == periodID)
                    {
                        if (!model.IsSelected)
                        {
                            model.IsSelected = true;
                        }
                        findPeriod = true;
                    }
                    else
                    {
                        if (model.IsSelected)
                        {
                            lastSelectedModel = model;
                        }
                        model.IsSelected = false;
                    }
                }

                if (findPeriod)
                {
                    MoreBtnSelectedName = MORETEXT;
                    MoreBtnIsSelected = false;
                }

                // In the overflow list, a target that is already selected does not set findPeriod,
                // so unless it was also in the main row, the call ends at the check below without
                // a refresh.
                foreach (var model in MorePeriodsList)
                {
                    if (model.PeriodID == periodID)
                    {
                        if (!model.IsSelected)
                        {
                            model.IsSelected = true;
                            MoreBtnIsSelected = true;
                            MoreBtnSelectedName = model.PeriodName;
                            findPeriod = true;
                        }
                    }
                    else
                    {
                        if (model.IsSelected)
                        {
                            lastSelectedModel = model;
                        }
                        model.IsSelected = false;
                    }
                }
                // The stored period is kept, so _currentPeriodID and the plan lists still describe
                // the previous period.
                if (!findPeriod)
                {
                    // 请求周期发生变了，但是本地的市场中并没有，则回退以前选中的项，说明这个周期已经被个人设置中取消订阅了。
                    if (lastSelectedModel != null)
                    {
                        lastSelectedModel.IsSelected = true;
                    }
                    return;
                }
                // Grid and period are stored only for a found period, and then the local and
                // subscribed plans are rebuilt; recommendations depend on the security alone and
                // are left as they are.
                this._cutGrid = grid;
                this._currentPeriodID = periodID.ToString();
                if (!this._UpdateCancellationTokenSource.IsCancellationRequested)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 更新本地和订阅的方案
                        this.UpdateLocalAndSubcribedPlans();
                    });
                }
            }, this._UpdateCancellationTokenSource.Token);
        }

        /// <summary>
        /// 设置选中的方案
        /// </summary>
        public void SetPlanSelected(long shareID)
        {
            // Highlights the entry with this share ID in both lists and records it as applied,
            // without applying anything to a chart; an unknown ID clears every highlight and
            // leaves _currentAppliedID unchanged.
            foreach (var plan in this.MyPlanList)
            {
                if (plan.ShareID == shareID)
                {
                    plan.PlanApplied = true;
                    this._currentAppliedID = shareID;
                }
                else
                {
                    plan.PlanApplied = false;
                }
            }

            foreach (var plan in this.SubscribedPlanList)
            {
                if (plan.ShareID == shareID)
                {
                    plan.PlanApplied = true;
                    this._currentAppliedID = shareID;
                }
                else
                {
                    plan.PlanApplied = false;
                }
            }
            
        }

        /// <summary>
        /// 删除本地订阅的方案
        /// </summary>
        /// <param name="shareID"></param>
        public void DeletePlanFile(long shareID)
        {
            // The downloaded flag is reset first, even when the share is not in the subscribed
            // list.
            DrawlinePlanShareManager.GetInstance().SharedPlanIsDownload[shareID] = false;
            if (SubscribedPlanList != null)
            {
                var plan = this.SubscribedPlanList.Where(x => x.ShareID == shareID).FirstOrDefault();
                if (plan != null)
                {
                    SubscribedPlanList.Remove(plan);
                    // An empty list shows the no-subscription tip.
                    if (SubscribedPlanList.Count == 0)
                    {
                        this.NotFindSubscribedPlanTipVisibility = Visibility.Visible;
                    }

                    // The preview and avatar files use the same {shareID} paths as the
                    // recommendation entry, so they are kept while a recommendation still shows
                    // the plan.
                    bool needDeleteCache = true;
                    foreach (DrawLinePlanInfoModel recommendPlan in this.RecommendPlanList)
                    {
                        if (recommendPlan.ShareID == plan.ShareID)
                        {
                            // 重要：解锁，防止下次重新订阅的时候读取不到本地文件。
                            recommendPlan.IsRecommendPlanSubscribed = false;
                            needDeleteCache = false;
                            break;
                        }
                    }

                    // 删除文件
                    if (needDeleteCache)
                    {
                        File.Delete(plan.PictureLocalAddress);
                        if (plan.HeadPictureAddress != _backUpAvatarAddress)
                        {
                            File.Delete(plan.HeadPictureAddress);
                        }
                    }

                    // 删除其他关联文件
                    string[] files = Directory.GetFiles($"{DrawLineCommon.DrawLineFolder}" + "\\" + this._currentMarket + "_" + this._currentCode + "\\");
                    // Every .xml file in the security folder whose path contains
                    // {period}_{shareID} is deleted, e.g. period 5 and share 123 match names
                    // containing 5_123; Directory.GetFiles throws DirectoryNotFoundException when
                    // the folder does not exist.
                    foreach (string file in files)
                    {
                        string attributeName = Path.GetExtension(file);
                        if (file.Contains(string.Format("{0}_{1}",_currentPeriodID,shareID)))
                        {
                            if (attributeName == ".xml")
                            {
                                File.Delete(file);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 请求订阅用户的方案信息
        /// </summary>
        private async Task RequestSubscribedPlanInfoAsync()
        {
            try
            {
                // The list and tip are cleared before the request, so plans from the previous
                // context do not show alongside the new one.
                SubscribedPlanList.Clear();
                NotFindSubscribedPlanTipVisibility = Visibility.Collapsed;
                var query = string.Format("market={0}&hq_code={1}&period={2}", this._currentMarket, this._currentCode, this._currentPeriodID);
                string resString = await DrawlineUtil.DrawlineHttpCommonRequestAsync(
                IDrawLineHttpHelper.HttpMethod.GET, "GetSubscribedDrawLineUrl",
                "application/x-www-form-urlencoded",string.Empty, query);

                if (!string.IsNullOrEmpty(resString))
                {
                    SubscribedPlanReplyModel subscribedPlanReplyModel = JsonHelper.DeserializeObjectByString<SubscribedPlanReplyModel>(resString);
                    if (subscribedPlanReplyModel != null)
                    {
                        if (subscribedPlanReplyModel.Code == 0)
                        {
                            LogHelper.Quote.LogWhenInnerUser($"Get subscribe plan data success, subscribe plan count = {subscribedPlanReplyModel.Data.Count}.");
                            if (subscribedPlanReplyModel.Data.Count > 0)
                            {
                                SubscribedPlanList.Clear();
                                // Records become entries one at a time in reply order, each
                                // awaiting its image downloads before the next starts.
                                foreach (var data in subscribedPlanReplyModel.Data)
                                {
                                    var model = await this.InitsubscribePlanInfoAsync(data, this._currentMarket, this._currentCode, this._currentAppliedID);
                                    if (model.ShareID == this._currentAppliedID)
                                    {
                                        model.PlanApplied = true;
                                    }
                                    SubscribedPlanList.Add(model);
                                }
                                // A successful non-empty reply returns here; any other outcome
                                // (empty reply, null model, error code, zero plans) falls through
                                // to show the tip.
                                return;
                            }
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Get subscribe plan data error! Code = {subscribedPlanReplyModel.Code}");
                        }
                    }
                }
                NotFindSubscribedPlanTipVisibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                NotFindSubscribedPlanTipVisibility = Visibility.Visible;
                LogHelper.Quote.LogError("Get subscribe plan data error: " + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "分享", ex);
            }
        }

        /// <summary>
        /// 订阅方案
        /// </summary>
        private async Task<bool> SubscribePlanReuqestAsync(long shareID,long userID)
        {
            try
            {
                // Returns true only when the JSON reply has status_code 0: {"status_code":0} gives
                // true; {"status_code":3} is logged and gives false; a missing field or an empty
                // reply gives false; unparsable text throws into the catch, which also returns
                // false.
                string postString = $"share_id={shareID}&share_user_id={userID}";
                string res = await DrawlineUtil.DrawlineHttpCommonRequestAsync(
                    IDrawLineHttpHelper.HttpMethod.GET, 
                    "SubscribePlanUrl",
                    "application/x-www-form-urlencoded",
                    string.Empty, postString);
                if (!string.IsNullOrEmpty(res))
                {
                    JToken status = JObject.Parse(res)["status_code"];
                    if (status != null && (int)status == 0)
                    {
                        LogHelper.Quote.LogWhenInnerUser($"Subscribe plan success, shearID = {shareID}, userID = {userID}");
                        return true;
                    }
                    else
                    {
                        LogHelper.Quote.LogError($"Subscribe plan error, shearID = {shareID}, userID = {userID}, Code = {status}");
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"Subscribe plan error, shearID = {shareID}, userID = {userID}, ex = {ex.ToString()}");
                DrawLineToolInit.Instance.UploadException("画线", "分享", ex);
                return false;
            }
        }

        /// <summary>
        /// 请求推荐方案信息
        /// </summary>
        private async Task RequestRecommendPlanInfoAsync()
        {
            try
            {
                // Cleared before the request, so after an error or a non-zero code the list stays
                // empty.
                RecommendPlanList.Clear();

                // 请求方案列表
                var query = string.Format("market={0}&hq_code={1}", this._currentMarket, this._currentCode);
                string resString = await DrawlineUtil.DrawlineHttpCommonRequestAsync(
                IDrawLineHttpHelper.HttpMethod.GET, "GetRecommendPlanUrl",
                "application/x-www-form-urlencoded", string.Empty,query);
                if (!string.IsNullOrEmpty(resString))
                {
                    SharePlanRecommendResponseModel recommendPlans = JsonHelper.DeserializeObjectByString<SharePlanRecommendResponseModel>(resString);
                    if (recommendPlans != null)
                    {
                        if (recommendPlans.Code == 0)
                        {
                            RecommendPlanList.Clear();
                            foreach (SharePlanRecommendModel data in recommendPlans.Data)
                            {
                                // Entries are built one at a time in reply order, each awaiting
                                // its image downloads.
                                var plan = await this.InitRecommendPlanInfoAsync(data,this._currentMarket,this._currentCode);
                                RecommendPlanList.Add(plan);
                            }
                            LogHelper.Quote.LogWhenInnerUser($"Get subscribe plan data success, recommend plans count = {recommendPlans.Data.Count}");
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Get recommend plan data error! Code = {recommendPlans.Code}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Get recommend plan data error: " + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "分享", ex);
            }
        }

        /// <summary>
        /// 取消订阅的某个方案
        /// </summary>
        /// <param name="o"></param>
        private async Task NoLongerSubscribePlanAsync(object o)
        {
            if (o is long)
            {
                long shareID = (long)o;
                try
                {
                    // Sends the share ID to the server; only a reply with status_code 0 removes
                    // the plan locally, through CancelSubscribePlan on the UI thread, and any
                    // other reply leaves the list untouched.
                    DrawlineCbasControl.SendActionInPage(new string[] { "画线", "方案管理", "取消订阅" });
                    // 发送分享ID，取消订阅方案
                    string postString = $"share_id={shareID}";
                    string res = await DrawlineUtil.DrawlineHttpCommonRequestAsync(
                        IDrawLineHttpHelper.HttpMethod.GET, 
                        "CancelSubscribePlanUrl",
                        "application/x-www-form-urlencoded",
                        string.Empty, postString);
                    if (!string.IsNullOrEmpty(res))
                    {
                        JToken status = JObject.Parse(res)["status_code"];
                        if (status != null && (int)status == 0)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.CancelSubscribePlan(shareID);
                                LogHelper.Quote.LogWhenInnerUser("Cancel subscribe drawline plan success！");
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError($"Cancel shareID={shareID} subscribe drawline plan error:{ex.ToString()}");
                    DrawLineToolInit.Instance.UploadException("画线", "分享", ex);
                }
            }
        }

        /// <summary>
        /// 请求订阅的方案列表
        /// </summary>
        /// <returns></returns>
        private async Task RequestSubscribedPlanSecurityListAsync()
        {
            try
            {
                // 获取订阅的代码列表
                string resString = await DrawlineUtil.DrawlineHttpCommonRequestAsync(
                IDrawLineHttpHelper.HttpMethod.GET,
                "GetSubscribePlanCountUrl",
                "application/x-www-form-urlencoded",string.Empty, 
                string.Empty);
              
                // Fetches, with no query, the securities that have subscribed plans, each with its
                // plan count.
                if (!string.IsNullOrEmpty(resString))
                {
                    SubscribedPlanCountReplyModel planCountModel = JsonHelper.DeserializeObjectByString<SubscribedPlanCountReplyModel>(resString);
                    if (planCountModel.Code == 0)
                    {
                        this._allDrawLineSecurityList.Clear();
                        if (string.IsNullOrEmpty(this.SearchText))
                        {
                            this.SearchText = string.Empty;
                            this.ClearSearchTextIconVisibility = Visibility.Collapsed;
                        }
                        // With more than six securities and a plan-share service, securities in
                        // the user's self-stock list come first, in that list's order, and the
                        // rest follow by plan count descending. Example: reply A to G with self
                        // list [C, X, A] gives C, A, then B, D, E, F, G by PlanNumber.
                        if (DrawLineToolInit.Instance.DrawLinePlanShare != null && planCountModel.Data.Count > DISPLAYITEMMAXCOUNT)
                        {
                            var userList = await DrawLineToolInit.Instance.DrawLinePlanShare.GetSelftStockList();
                            Dictionary<Security, int> dicSecurity = new Dictionary<Security, int>();
                            List<SubscribePlanCountModel> newSecuritys = new List<SubscribePlanCountModel>();
                            if (userList != null && userList.Count > 0)
                            {
                                foreach (SubscribePlanCountModel item in planCountModel.Data)
                                {
                                    int index = userList.FindIndex(x => x.Market.ToString() == item.Market
                                                && x.Code.ToString() == item.Code);
                                    if (index > -1)
                                    {
                                        // The key is the self-stock list's own object and the
                                        // value is its position; two reply entries that match the
                                        // same position would repeat the key and make Add throw,
                                        // which the catch below turns into an empty cache.
                                        dicSecurity.Add(userList[index], index);
                                    }
                                    else
                                    {
                                        newSecuritys.Add(item);
                                    }
                                }
                                foreach (var item in dicSecurity.OrderBy(x => x.Value))
                                {
                                    // Finds the first reply entry for each self-stock security, in
                                    // position order.
                                    SubscribePlanCountModel security = planCountModel.Data.Find(x => x.Market == item.Key.Market.ToString()
                                                                                        && x.Code == item.Key.Code.ToString());
                                    if (security != null)
                                    {
                                        this._allDrawLineSecurityList.Add(security);
                                    }
                                }
                            }
                            else
                            {
                                // Without a self-stock list, every entry is ordered by plan count.
                                newSecuritys = planCountModel.Data;
                            }
                            newSecuritys = newSecuritys.OrderByDescending(x => x.PlanNumber).ToList();
                            this._allDrawLineSecurityList.AddRange(newSecuritys);
                        }
                        else
                        {
                            // Six or fewer securities, or no plan-share service: plain ordering by
                            // PlanNumber, highest first.
                            List<SubscribePlanCountModel> langSortSecuritys = planCountModel.Data.OrderByDescending(x => x.PlanNumber).ToList();
                            this._allDrawLineSecurityList.AddRange(langSortSecuritys);
                        }
                        LogHelper.Quote.LogWhenInnerUser("Get subscribed plan count success!");
                    }
                    else
                    {
                        // Any failure leaves the cache empty, which ShowSecurityManagerWindow
                        // turns into the not-found tip.
                        this._allDrawLineSecurityList.Clear();
                        SearchText = string.Empty;
                        this.ClearSearchTextIconVisibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    this._allDrawLineSecurityList.Clear();
                    SearchText = string.Empty;
                    this.ClearSearchTextIconVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                this._allDrawLineSecurityList.Clear();
                SearchText = string.Empty;
                LogHelper.Quote.LogError("Get subscribed plan count error:" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "分享", ex);
            }
        }
    }
}
