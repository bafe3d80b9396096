/*
 * Order-board modes with Description labels. None, CustomBoard and TraditionalBoard are aliases
 * that share the values 0 to 2 with the first three members and repeat their labels.
 */
using System.ComponentModel;

namespace Privotec.Interface
{
    public enum TradeBoardType
    {
        [Description("未初始化")]
        NotInit,
        [Description("三键下单")]
        ThreeKey,
        [Description("传统下单")]
        Traditional,

        // Callers' names for the members above.
        [Description("未初始化")] None = NotInit,
        [Description("三键下单")] CustomBoard = ThreeKey,
        [Description("传统下单")] TraditionalBoard = Traditional
    }
}
