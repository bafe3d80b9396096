/*
 * Holds one drawing plan as a bindable item: share, plan and post identifiers, author details,
 * local and head pictures, times, and flags for update, recommendation, subscription, applying and
 * visibility. Only Content, the five bool flags with backing fields and the two Visibility
 * properties pass their value and backing field to the base class's OnPropertyChanged helper.
 * Every other member is a plain auto-property, so changing it sends no notice from this class.
 * Times are kept as strings here, while the subscribed-plan reply reads post_time as a long.
 */
using System.Windows;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel
{
    public class DrawLinePlanInfoModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty rather than null, so Content reads as an empty string until it is set.
        /// </summary>
        private string _content = string.Empty;
        private bool _hadUpdate;
        private bool _isRecommendPlan;
        private bool _isRecommendPlanSubscribed;
        private bool _planApplied;
        private bool _noLongerSubscribeVisible;
        /// <summary>
        /// Both Visibility fields start at the enum's default value, Visible, until they are set.
        /// </summary>
        private Visibility _contentVisibility;
        private Visibility _bottomInfoVisibility;

        public string Code { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string Content
        {
            get { return _content; }
            set
            {
                OnPropertyChanged(value, ref _content, nameof(Content));
            }
        }

        public string PictureLocalAddress { get; set; } = string.Empty;

        /// <summary>
        /// Nothing here loads or assigns the image, so it stays null until set from outside.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage LocalPicture { get; set; }

        public string PeriodID { get; set; } = string.Empty;

        /// <summary>
        /// ShareID and LatestShareID are longs here, while the recommendation reply carries
        /// share_id and latest_share_id as strings.
        /// </summary>
        public long ShareID { get; set; }

        public long LatestShareID { get; set; }

        public long PlanID { get; set; }

        public long PostID { get; set; }

        public string HeadPictureAddress { get; set; } = string.Empty;

        public System.Windows.Media.Imaging.BitmapImage HeadPicture { get; set; }

        public long UserID { get; set; }

        public string NickName { get; set; } = string.Empty;

        public string SecurityInfo { get; set; } = string.Empty;

        public string StartTime { get; set; } = string.Empty;

        public string EndTime { get; set; } = string.Empty;

        public string PostTime { get; set; } = string.Empty;

        public bool HadUpdate
        {
            get { return _hadUpdate; }
            set
            {
                OnPropertyChanged(value, ref _hadUpdate, nameof(HadUpdate));
            }
        }

        public bool IsRecommendPlan
        {
            get { return _isRecommendPlan; }
            set
            {
                OnPropertyChanged(value, ref _isRecommendPlan, nameof(IsRecommendPlan));
            }
        }

        public bool IsRecommendPlanSubscribed
        {
            get { return _isRecommendPlanSubscribed; }
            set
            {
                OnPropertyChanged(value, ref _isRecommendPlanSubscribed, nameof(IsRecommendPlanSubscribed));
            }
        }

        public bool PlanApplied
        {
            get { return _planApplied; }
            set
            {
                OnPropertyChanged(value, ref _planApplied, nameof(PlanApplied));
            }
        }

        /// <summary>
        /// Unlike the flags around it, Deleted is a plain auto-property, so setting it raises no
        /// change notice.
        /// </summary>
        public bool Deleted { get; set; }

        public bool NoLongerSubscribeVisible
        {
            get { return _noLongerSubscribeVisible; }
            set
            {
                OnPropertyChanged(value, ref _noLongerSubscribeVisible, nameof(NoLongerSubscribeVisible));
            }
        }

        public Visibility ContentVisibility
        {
            get { return _contentVisibility; }
            set
            {
                OnPropertyChanged(value, ref _contentVisibility, nameof(ContentVisibility));
            }
        }

        public Visibility BottomInfoVisibility
        {
            get { return _bottomInfoVisibility; }
            set
            {
                OnPropertyChanged(value, ref _bottomInfoVisibility, nameof(BottomInfoVisibility));
            }
        }
    }
}
