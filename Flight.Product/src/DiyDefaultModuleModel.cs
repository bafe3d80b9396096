/*
 * Pairs layout keys with trading panels. Each class exposes one TradeWidgetKeys constant through
 * WidgetKey and returns the matching WPF element from CreateUIElement. A caller identifies a
 * module by its key and asks it for an element. No class keeps fields or shared state, so these
 * calls can be repeated and made in any order. Every module builds a new control per call except
 * TradeMainWidgetModule, which hands back the one element held by AppManager.
 */
using Privotec.Interface.Rpc;
using Privotec.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk.Business;
using Flight.Product.CapturePackage;
using Flight.Product.CustomControls;
using Flight.Product.CustomControls.Strategy;
using Flight.Product.AccountAnalyze;
using Flight.Product.TradeToolBar;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using Jalsavan.Sdk;
using Privotec.Util;

namespace Flight.Product
{
    /// <summary>
    /// Layout module for the capture-package panel. Only CreateUIElement is used to build it;
    /// CreateWidget throws.
    /// </summary>
    public class TradeCapturePackageModule : ViewableModule
    {
        /// <summary>
        /// The key is read from a constant on each access and not stored, so every instance of a
        /// module reports the same value.
        /// </summary>
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.TradeCapturePackage; }
        }

        /// <summary>
        /// Modules in this file are built through CreateUIElement, and calling CreateWidget on any
        /// of them throws.
        /// </summary>
        public override Widget CreateWidget()
        {
            // Throwing makes a wrong call fail at the call site instead of passing a null widget
            // on to code that would fail later.
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // Each call builds a separate CapturePackageControl, so two placements of this module
            // get independent controls. Nothing here keeps a reference or disposes them, so their
            // lifetime belongs to whatever hosts the element.
            return new CapturePackageControl();
        }
    }

    /// <summary>
    /// 资金资产模块
    /// </summary>
    public class AssetModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.AssetControl; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // The proxy control is not cached, so asking again for this panel starts a fresh
            // control from its constructor.
            return new CustomAssetProxyControl();
        }
    }
    /// <summary>
    /// 鼠标下单模块
    /// </summary>
    public class MouseOrderModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.MouseOrder; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // A new mouse-order control per call means order input typed in one placement is not
            // seen by another.
            return new CustomMouseOrderControl();
        }
    }
    /// <summary>
    /// 条件单模块
    /// </summary>
    public class QryConditionOrderModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.QryConditionOrder; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // Like the other query panels below, the condition-order view is created on demand and
            // owned by the caller once returned.
            return new QryCondOrderCustom();
        }
    }
    /// <summary>
    /// 成交查询模块
    /// </summary>
    public class QryTradeInfoModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.QryTradeInfo; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            return new QryTradeCustom();
        }
    }

    /// <summary>
    /// 委托查询模块
    /// </summary>
    public class QryOrderInfoModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.QryOrderInfo; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // Order query, trade query and position query each return their own control type, so
            // changing one panel's class touches only its module.
            return new QryOrderCustom();
        }
    }
    /// <summary>
    /// 持仓查询模块
    /// </summary>
    public class QryPositionInfoModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.QryPositionInfo; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            return new QryPositionCustom();
        }
    }
    /// <summary>
    /// 止盈止损查询模块
    /// </summary>
    public class QryStopOrderModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.QryStopOrder; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // The stop-order query follows the same per-call construction as the other query
            // modules.
            return new QryStopOrderCustom();
        }
    }
    /// <summary>
    /// 网格策略交易模块
    /// </summary>
    public class GridStrategyTradeModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.GridStrategyTrade; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // GridStrategyCustom is the element for the grid strategy key; nothing is passed to
            // its constructor, so any setup it needs happens inside the control.
            return new GridStrategyCustom();
        }
    }

    /// <summary>
    /// 三键下单模块
    /// </summary>
    public class ThreeKeyBoardModule : ViewableModule
    {
        /// <summary>
        /// Registers CustomTradeBoard under the three-key key; this module does not create
        /// TraderOperationBoardWidget.
        /// </summary>
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.ThreeKeyBoard; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // A fresh CustomTradeBoard is built on every call, with nothing shared between
            // placements.
            return new CustomTradeBoard();
        }
    }

    /// <summary>
    /// 历史委托模块
    /// </summary>
    public class QryTradeLogModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.QryTradeLog; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // The trade-log element is returned directly without a wrapper, like every other
            // module in this file.
            return new TradeLogCustom();
        }
    }

    /// <summary>
    /// 交易主窗口模块
    /// </summary>
    public class TradeMainWidgetModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.TradeMainWidget; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Because this element is shared, it can sit in only one container at a time. WPF throws
        /// if an element that still has a parent is added to a second container, so a layout must
        /// detach it before placing it again.
        /// </summary>
        public override UIElement CreateUIElement()
        {
            // Returns the shared AppManager instance and does not build a new one, so every layout
            // that composes this module gets the same element.
            return AppManager.GetInstance().TradeMainWidget;
        }
    }

    /// <summary>
    /// 侧边工具栏模块
    /// </summary>
    public class TradeToolBarModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.TradeToolBar; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // Unlike the main widget just above, the side toolbar is created anew each time it is
            // requested.
            return new TradeToolBarWidget();
        }
    }

    /// <summary>
    /// 键盘下单
    /// </summary>
    public class KeyboardOrderModule : ViewableModule
    {
        public override string WidgetKey
        {
            // Every module's key comes from TradeWidgetKeys, and layout composition finds a panel
            // by that key.
            get
            {
                return TradeWidgetKeys.KeyboardOrder;
            }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // KeyBoardOrderWidget serves the keyboard-order key, which is a separate key and a
            // separate control from the three-key board.
            return new KeyBoardOrderWidget();
        }
    }

    /// <summary>
    /// 账户分析
    /// </summary>
    public class AccountAnalyzeModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.AccountAnalyze; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // Account analysis is hosted through AccountAnalyzeBackControl, created per call with
            // no arguments.
            return new AccountAnalyzeBackControl();
        }
    }

    /// <summary>
    /// 策略管理
    /// </summary>
    public class StrategyManagementModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.StrategyManagement; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // Strategy management gets its own control instance on each request, so state held in
            // it does not outlive the element.
            return new StrategyManagementControl();
        }
    }

    /// <summary>
    /// DIY套利交易
    /// </summary>
    public class DiyArbitrageTradeModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.DiyArbitrageTrade; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // The DIY arbitrage trade panel and its settings panel below are separate modules with
            // separate keys. Either one can be placed without the other.
            return new DiyArbitrageTradeControl();
        }
    }

    /// <summary>
    /// DIY套利交易设置
    /// </summary>
    public class DiyArbitrageTradeSettingModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.DiyArbitrageTradeSetting; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // The settings control is built independently of the trade control above. Any link
            // between them has to come from inside the controls, not from this module.
            return new DiyArbitrageSettingControl();
        }
    }

    /// <summary>
    /// 交易设置
    /// </summary>
    public class TradeSettingsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return TradeWidgetKeys.TradeSettings; }
        }

        public override Widget CreateWidget()
        {
            throw new System.NotImplementedException();
        }

        public override UIElement CreateUIElement()
        {
            // The settings page is hosted as a layout element through this module, like the panels
            // above.
            return new SettingPageWindow();
        }
    }
}
