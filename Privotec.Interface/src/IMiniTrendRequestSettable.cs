/*
 * Controls subscription and stop flags for a mini trend. It takes pushed trend data and redraws
 * the line, optionally for a foreground key.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    #region 实时推送构成与去重相关接口
    public interface IMiniTrendRequestSettable
    {
        bool IsSubscribe { get; set; }
        bool IsStopRequest { get; set; }
        void InsertPushedData(TrendPushDataV2 lastedPushReply);
        void ReplotTrendLine(string foregroundKey = null);
    }
    #endregion
}
