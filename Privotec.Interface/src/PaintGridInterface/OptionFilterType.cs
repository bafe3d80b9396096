/*
 * Enumerates option filter choices, with All as the zero value.
 */
namespace Privotec.Interface.PaintGridInterface;

public enum OptionFilterType
{
    All,
    Number,
    CJLQ5,
    CCLQ5,
    ZFQ5,
    DFQ5,
    YHBDLQ5
}
