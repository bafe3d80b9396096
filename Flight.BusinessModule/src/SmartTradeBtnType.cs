/*
 * Names the strategy buttons: single-strategy start, pause, end and delete, then the matching
 * all-strategy actions, each with Description text. The alias rows reuse existing values, so
 * parsing any alias gives the same value. Each alias carries its target's Description, so the text
 * shown is the same whichever name a value resolves to.
 */
namespace Flight.BusinessModule
{
    public enum SmartTradeBtnType
    {
        /// <summary>
        /// 开始
        /// </summary>
        [System.ComponentModel.Description("开始")]
        Start,

        /// <summary>
        /// 暂停
        /// </summary>
        [System.ComponentModel.Description("暂停")]
        Pause,

        /// <summary>
        /// 结束
        /// </summary>
        [System.ComponentModel.Description("结束")]
        End,

        /// <summary>
        /// 删除
        /// </summary>
        [System.ComponentModel.Description("删除")]
        Delete,


        /// <summary>
        /// The all-strategy members take values 4 to 7, in the same order as the single actions 0
        /// to 3.
        /// </summary>
        [System.ComponentModel.Description("开始全部策略")]
        StartAll,

        /// <summary>
        /// 暂停全部策略
        /// </summary>
        [System.ComponentModel.Description("暂停全部策略")]
        StopAll,

        /// <summary>
        /// 结束全部策略
        /// </summary>
        [System.ComponentModel.Description("结束全部策略")]
        EndAll,

        /// <summary>
        /// 删除全部策略
        /// </summary>
        [System.ComponentModel.Description("删除全部策略")]
        DeleteAll,
        // names the strategy grids spell
        [System.ComponentModel.Description("开始")] START = Start, [System.ComponentModel.Description("暂停")] PAUSE = Pause, [System.ComponentModel.Description("暂停")] Stop = Pause, [System.ComponentModel.Description("结束")] CLOSE = End,
        /// <summary>
        /// PAUSEALL and PauseAll equal StopAll, and Stop equals Pause, so a Pause button and a Stop
        /// button compare equal.
        /// </summary>
        [System.ComponentModel.Description("开始全部策略")] STARTALL = StartAll, [System.ComponentModel.Description("开始全部策略")] StatyAll = StartAll, [System.ComponentModel.Description("暂停全部策略")] PAUSEALL = StopAll, [System.ComponentModel.Description("暂停全部策略")] PauseAll = StopAll, [System.ComponentModel.Description("结束全部策略")] CLOSEALL = EndAll,
    }
}
