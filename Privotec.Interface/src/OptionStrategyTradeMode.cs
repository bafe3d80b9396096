/*
 * Option strategy trade modes: None, SimpleGroup or Advance, numbered 0 to 2.
 */
namespace Privotec.Interface
{
    public enum OptionStrategyTradeMode
    {
        None,
        SimpleGroup,
        Advance
    }
}
