using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 声音Visual
    /// </summary>
    public interface ISoundVisual :IPaintDrawingVisual
    {
        //成交量参数，32是默认最大，但是如果大于32会再超过32部分再加文字说明，例如“23(+9)”这个最大显示，当加超过32时，应该允许增加，变成64,96... 每增加32就在原来基础上+4.
        // 如果买小于卖就是绿色的声波,如果买大于将就是红色的声波
        List<SoundParameter> Paramters { get; set; }
    }
}
