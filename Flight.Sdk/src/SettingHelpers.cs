/*
 * Links settings controls and order entry to stored settings. The check box and combo box builders
 * read a value from SettingManager for a product class, preselect the control before attaching
 * handlers, and on each user change write the value back and, if enabled, send statistics event
 * 23, 24 or 25 through CbasCenter.SendCbas. The price helpers map stored price-type names to
 * OrderType, work out the over-price point for a side, and choose between closing today's or
 * earlier positions first. A notification sound player completes the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using System.Windows.Controls;
using System.Windows;
using Privotec.Util;
using System.IO;
using Jalsavan.Sdk;
using Privotec.Core;
using System.Windows.Shapes;
using Privotec.Api.Quotes;
using Exchange_F = Flight.Base.Exchange_F;
using OrderSide = Flight.Base.OrderSide;
using OrderType = Flight.Base.OrderType;

namespace Flight.Sdk
{
    public static class SettingHelpers
    {
        public static void PlayNotifySound(string soundType)
        {
            try
            {
                System.Media.SoundPlayer player = new System.Media.SoundPlayer();

                string soundPath = System.IO.Path.Combine(ApplicationHelper.BaseDirectory, "FutureRes");

                // The type 柔和 plays FutureRes\alert_soft.wav and any other type alert.wav; Load is
                // synchronous while Play returns at once, and a failure to load is only logged.
                string fileName = soundType == "柔和" ? "alert_soft.wav" : "alert.wav";
                soundPath = System.IO.Path.Combine(soundPath, fileName);
                player.SoundLocation = soundPath;
                player.Load();
                // 播放wav格式的声效
                player.Play();
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "SettingHelpers.PlayNotifySound",ex.ToString()??"");
            }
        }

        /// <summary>
        /// 创建一个配置选项的CheckBox
        /// </summary>
        /// <param name="content">显示在CheckBox右侧的文字</param>
        /// <param name="configureKey">配置项</param>
        /// <param name="propertyName">属性名，用于判断哪个CheckBox触发事件</param>
        /// <param name="cbasContent">cbas统计时的文字，若为空，则使用content的值</param>
        /// <returns>CheckBox</returns>
        public static CheckBox CreateSettingCheckBox(string content, Thickness thickness, string configureKey, string? propertyName = null, string? cbasContent = null, ProductClass productClass = ProductClass.Futures)
        {
            var checkBox = new CheckBox();
            checkBox.Content = content;
            checkBox.Margin = thickness;
            checkBox.HorizontalAlignment = HorizontalAlignment.Left;
            checkBox.VerticalAlignment = VerticalAlignment.Center;
            CreateSettingCheckBox(checkBox, configureKey, propertyName, true, cbasContent, productClass);
            return checkBox;
        }

        /// <summary>
        /// 创建一个配置选项的CheckBox
        /// </summary>
        /// <param name="checkBox">配置选项的CheckBox</param>
        /// <param name="productClass">商品类型</param>
        /// <param name="configureKey">配置项</param>
        /// <param name="propertyName">属性名，用于判断哪个CheckBox触发事件</param>
        /// <param name="cbasContent">cbas统计时的文字，若为空，则使用content的值</param>
        /// <returns>CheckBox</returns>
        public static CheckBox CreateSettingCheckBox(CheckBox checkBox, string configureKey, string? propertyName = null, bool sendCbas = true,
                                          string? cbasContent = null, ProductClass productClass = ProductClass.Futures)
        {
            // Tag is the key or "key|property"; the handlers split it and store under the part
            // before the first '|'.
            checkBox.Tag = string.IsNullOrEmpty(propertyName) ? configureKey : configureKey + "|" + propertyName;
            var value = SettingManager.Instance.GetValue(configureKey, productClass);
            // Only a stored value of true, in any case, checks the box; this runs before the
            // handlers are attached, so setup writes and reports nothing.
            checkBox.IsChecked = value.Equals("true", StringComparison.OrdinalIgnoreCase);
            // Checking stores "true" and, when sendCbas is set, sends event 23 with cbasContent,
            // or the box's Content when that is null, plus 勾选 and 设置; unchecking mirrors it with
            // "false", 24 and 不勾选.
            checkBox.Checked += (sender, e) =>
            {
                var commomRes = (sender as CheckBox).Tag.ToString().Split('|');
                SettingManager.Instance.SetValue(commomRes[0], "true", productClass);
                if (sendCbas)
                    CbasCenter.SendCbas(23, FKeyInput.none, FMouseInput.click, cbasContent ?? (sender as CheckBox).Content.ToString(), "勾选", "设置");
            };
            checkBox.Unchecked += (sender, e) =>
            {
                var commomRes = (sender as CheckBox).Tag.ToString().Split('|');
                SettingManager.Instance.SetValue(commomRes[0], "false", productClass);
                if (sendCbas)
                    CbasCenter.SendCbas(24, FKeyInput.none, FMouseInput.click, cbasContent ?? (sender as CheckBox).Content.ToString(), "不勾选", "设置");
            };
            return checkBox;
        }

        /// <summary>
        /// 创建一个配置选项的ComboBox
        /// </summary>
        /// <param name="configureKey">配置项</param>
        /// <param name="cbasName">cbas统计时的文字</param>
        /// <returns>ComboBox</returns>
        public static ComboBox CreateSettingComboBox(ComboBox comboBox, List<string> listContent, string configureKey, string cbasName,
                                                     bool sendCbas = true, ProductClass productClass = ProductClass.Futures)
        {

            foreach (var item in listContent)
            {
                comboBox.Items.Add(item);
            }
            var value = SettingManager.Instance.GetValue(configureKey, productClass);
            if (!string.IsNullOrEmpty(value))
            {
                // The stored value is selected only if it is one of the given items, before the
                // handler is attached; otherwise the existing selection stays.
                if (listContent.Contains(value))
                {
                    comboBox.SelectedItem = value;
                }
            }
            // A null or empty cbasName still gives "key|", which splits into two parts, so event
            // 25 is sent with an empty name; the handler reads this box's Tag, not the sender's.
            comboBox.Tag = configureKey + "|" + cbasName;
            comboBox.SelectionChanged += (sender, e) =>
            {
                var cbx = sender as ComboBox;
                var commomRes = comboBox.Tag.ToString().Split('|');
                string configKey = commomRes[0];
                // A cleared selection stores and sends nothing.
                if (cbx.SelectedItem != null)
                {
                    SettingManager.Instance.SetValue(configKey, cbx.SelectedItem.ToString(), productClass);

                    if (commomRes.Length > 1 & sendCbas)
                        CbasCenter.SendCbas(25, FKeyInput.none, FMouseInput.click, commomRes[1], cbx.SelectedItem.ToString(), "设置");
                }
            };
            return comboBox;
        }

        /// <summary>
        /// 获取超价
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderSide"></param>
        /// <param name="orderType"></param>
        /// <param name="overPoint"></param>
        public static void GetOverPricePoint(string symbol, Exchange_F exchange, OrderSide orderSide, out OrderType orderType, out int overPoint)
        {
            Jalsavan.Sdk.Code_F code = new Jalsavan.Sdk.Code_F(symbol);
            // The order type comes from the BasicPrice setting of the contract's product class;
            // the over-price point starts at 1.
            orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.BasicPrice, code.ProductClass);
            overPoint = 1;
            try
            {
                int point;
                if (orderSide == OrderSide.Buy)
                {
                    // The global buy or sell setting replaces the default; the int round-trips
                    // through text, so the parse succeeds whenever the read does.
                    if (int.TryParse(Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.OverPriceGlobalPointBuyOver, code.ProductClass).ToString(), out point))
                    {
                        overPoint = point;
                    }
                }
                else
                {
                    if (int.TryParse(Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.OverPriceGlobalPointSellOver, code.ProductClass).ToString(), out point))
                    {
                        overPoint = point;
                    }
                }
                string variety = code.GetVarietyCode();
                // For options the variety key is the exchange name plus Options, so an exchange
                // named X gives "XOptions"; other classes use the variety code.
                if (code.ProductClass == ProductClass.Options)
                {
                    variety = code.Exchange.ToString() + ProductClass.Options.ToString();
                }
                // A per-variety entry overrides the global value; it must match that key and the
                // description of the exchange argument, not the code's own exchange.
                var orderSetInfo = Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, List<VarietyPointRecord>>(s => s.Common.OverPriceSet).Find(o => o.Variety == variety && o.Exchange == exchange.GetEnumDescription())?.Value;
                if (!string.IsNullOrEmpty(orderSetInfo))
                {
                    // Value is "buy|sell": "2|3" gives 2 for Buy and 3 for any other side; a
                    // malformed value throws, is caught below, and leaves the earlier point.
                    var res = orderSetInfo.Split('|');
                    if (orderSide == OrderSide.Buy)
                    {
                        overPoint = int.Parse(res[0]);
                    }
                    else
                    {
                        overPoint = int.Parse(res[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; orderType was set before the try, so the outputs keep
                // their last assigned values.
                APMLogger.AddTradeExceptionAndLocal(ex, "SettingHelpers.GetOverPrice",ex.ToString()??"");
            }
        }

        /// <summary>
        /// 根据枚举值获取订单的下单方式
        /// </summary>
        /// <param name="configureKey"></param>
        /// <returns></returns>
        public static OrderType GetPriceOrderType(string configureKey,ProductClass productClass)
        {
            OrderType type = OrderType.CPT;
            var name = SettingManager.Instance.GetValue(configureKey, productClass);
            // Unknown or empty names fall back to CPT, and 对价 and 对手价 both give CPT.
            switch (name)
            {
                case "排队价":
                    type = OrderType.LINE;
                    break;
                case "对价":
                case "对手价":
                    type = OrderType.CPT;
                    break;
                case "市价":
                    type = OrderType.MKT;
                    break;
                case "超价":
                    type = OrderType.OVER;
                    break;
                case "最新价":
                    type = OrderType.LAST;
                    break;
            }
            return type;
        }
       
        /// <summary>
        /// 判断合约是否按照优先平今平昨。根据具体品种做规则校验
        /// true: 优先平今
        /// false: 优先平昨
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool GetIsFirstToday(Code_F code)
        {
            // Only SHFE and INE can return true (close today's positions first); a variety listed
            // in FirstTypeList returns false, and other exchanges always return false.
            if (code.Exchange == Exchange_F.SHFE || code.Exchange == Exchange_F.INE)
            {
                var typesStr = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.FirstTypeList, code.ProductClass);

                // The list check is a substring test on the setting text, so variety cd found in
                // "ab,cd" returns false.
                if (!string.IsNullOrEmpty(typesStr) && typesStr.Contains(code.GetVarietyCode()))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public static OrderType GetStrategyOrderType(this string key)
        {
            OrderType type = OrderType.CPT;
            // Knows only 最新价, 对手价 and 市价; any other key, such as 排队价 or 超价 which GetPriceOrderType
            // maps to LINE and OVER, gives CPT here.
            switch (key)
            {
                case "最新价":
                    return OrderType.LAST;
                case "对手价":
                    return OrderType.CPT;
                case "市价":
                    return OrderType.MKT;
            }
            return type;
        }
    }
}
