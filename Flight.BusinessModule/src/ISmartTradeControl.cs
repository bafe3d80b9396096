/*
 * Declares a smart-trade configuration control that reports its algorithm type, returns its config
 * and switches layout style, plus an open-state flag.
 */
namespace Flight.BusinessModule
{
    public interface ISmartTradeControl
    {
        SmartTradeType SmartTradeType { get; set; }
        BaseSmartTradeConfig GetConfig();

        void SetControlStyle(SmartControlOriSource oriSource);

        void SetVerticalStyle();

        void SetHorizontalStyle();
    }

    public interface ISmartTradeOpen
    {
        bool IsOpen { get; }
    }
}
