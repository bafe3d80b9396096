/*
 * protobuf-net contracts for a saved multi-screen project and the windows it places. The
 * ProtoMember numbers are the wire field tags, so they must stay unique within a class and
 * unchanged for stored projects to read back. Clone gives each window a new
 * MultiScreenWindowModel. The ScreenCutImage dictionary is assigned as is, so the copy and the
 * original share one dictionary instance.
 */
using ProtoBuf;

namespace Flight.Base
{
    [ProtoContract]
    public class MultiScreenProjectModel : ICloneable
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string Remark { get; set; }

        [ProtoMember(4)]
        public int ScreenCount { get; set; }

        [ProtoMember(5)]
        public Dictionary<int, string> ScreenCutImage { get; set; }

        [ProtoMember(6)]
        public string ResolutionRate { get; set; }

        [ProtoMember(7)]
        public string LastUsedTime { get; set; }

        [ProtoMember(8)]
        public bool AutoApply { get; set; }

        [ProtoMember(9)]
        public ProjectType Type { get; set; }

        /// <summary>
        /// 当前位置是相对于对应屏幕的左上角！
        /// 主窗口位置 不可拖到屏幕外（工作区域）
        /// </summary>
        [ProtoMember(10)]
        public List<MultiScreenWindowModel> WindowsData { get; set; }

        /// <summary>
        /// Scalars are copied directly. If WindowsData is null or empty, the clone's WindowsData
        /// stays null, so an original with an empty list yields a clone with null.
        /// </summary>
        public object Clone()
        {
            MultiScreenProjectModel clone = null;
            clone = new MultiScreenProjectModel
            {
                ID = ID,
                Name = Name,
                Remark = Remark,
                ScreenCount = ScreenCount,
                ScreenCutImage = ScreenCutImage,
                ResolutionRate = ResolutionRate,
                LastUsedTime = LastUsedTime,
                AutoApply = AutoApply,
                Type = Type
            };
            if (WindowsData != null && WindowsData.Any())
            {
                clone.WindowsData = new List<MultiScreenWindowModel>();
                // Each window is copied field by field. A property added to MultiScreenWindowModel
                // must also be added here, or clones silently drop it.
                foreach (var winData in WindowsData)
                {
                    var winDataTemp = new MultiScreenWindowModel()
                    {
                        ID = winData.ID,
                        Name = winData.Name,
                        IsPrimary = winData.IsPrimary,
                        Left = winData.Left,
                        Top = winData.Top,
                        Width = winData.Width,
                        Height = winData.Height,
                        WindowState = winData.WindowState,
                    };
                    clone.WindowsData.Add(winDataTemp);
                }
            }

            return clone;
        }
    }

    [ProtoContract]
    public class MultiScreenWindowModel
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public bool IsPrimary { get; set; }

        /// <summary>
        /// 当前位置是相对于对应屏幕的左上角！
        /// </summary>
        [ProtoMember(4)]
        public double Left { get; set; }

        [ProtoMember(5)]
        public double Top { get; set; }

        [ProtoMember(6)]
        public double Width { get; set; }

        [ProtoMember(7)]
        public double Height { get; set; }

        /// <summary>
        /// Held as text, not as an enum, so the value is stored in the project as whatever string
        /// was assigned.
        /// </summary>
        [ProtoMember(8)]
        public string WindowState { get; set; }
    }
}
