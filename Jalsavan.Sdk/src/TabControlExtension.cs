/*
 * Extension helpers that show or hide a TabControl's tab headers and its "contentPanel" template
 * part, plus a dictionary merge that overwrites existing keys. The header methods hide each tab
 * item and, for a PrivotecTabControl only, its header border. The content methods use reflection
 * to reach the protected GetTemplateChild method and swallow any exception, so a failure leaves
 * the UI unchanged.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    public static class TabControlExtension
    {
        public static void HideHeader(this TabControl tab)
        {
            // Cast<TabItem> throws if any item is not a TabItem, for example when the tab is
            // filled with plain data items.
            tab.Items.Cast<TabItem>().ToList().ForEach(t => t.Visibility = Visibility.Collapsed);
            // Headers are hidden in two steps: each tab item is collapsed, and then the header
            // border is collapsed as well.
            tab.SetTabPanelVisible(Visibility.Collapsed);
        }

        public static void ShowHeader(this TabControl tab)
        {
            tab.Items.Cast<TabItem>().ToList().ForEach(t => t.Visibility = Visibility.Visible);
            tab.SetTabPanelVisible(Visibility.Visible);
        }


        /// <summary>
        /// Only PrivotecTabControl has a header border to toggle; for any other TabControl this does
        /// nothing.
        /// </summary>
        public static void SetTabPanelVisible(this TabControl tab, Visibility vis)
        {
            if (tab is Privotec.UI.Controls.PrivotecTabControl htab)
            {
                if (htab.HeaderBorder != null)
                    htab.HeaderBorder.Visibility = vis;
            }
        }


        public static void ShowTagContent(this TabControl tab)
        {
            try
            {
                // GetTemplateChild is protected, so reflection is needed; it returns null before
                // the template is applied or when no part named "contentPanel" exists.
                var getTemplateChild = typeof(TabControl).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var contentView = getTemplateChild.Invoke(tab, new object[] { "contentPanel" });
                // If the part is not a Border, the cast gives null and the NullReferenceException
                // that follows is swallowed by the catch below.
                if (contentView != null)
                    (contentView as Border).Visibility = Visibility.Visible;
            }
            catch (Exception ex) { }
        }


        public static void HideTagContent(this TabControl tab)
        {
            try
            {
                var getTemplateChild = typeof(TabControl).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var contentView = getTemplateChild.Invoke(tab, new object[] { "contentPanel" });
                if (contentView != null)
                    (contentView as Border).Visibility = Visibility.Collapsed;
            }
            catch (Exception ex) { }
        }


        public static bool IsTagContentVisible(this TabControl tab)
        {
            try
            {
                // The lookup is the same as in the show and hide methods above.
                var getTemplateChild = typeof(TabControl).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var contentView = getTemplateChild.Invoke(tab, new object[] { "contentPanel" });
                if (contentView != null)
                    return (contentView as Border).IsVisible;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any reflection or cast failure is reported as not visible.
                return false;
            }
        }

        public static void AddRange<T, F>(this Dictionary<T, F> source, Dictionary<T, F> data)
        {
            foreach (KeyValuePair<T, F> item in data)
            {
                // The indexer overwrites, so on a duplicate key the value from data wins, where
                // Dictionary.Add would throw.
                source[item.Key] = item.Value;
            }
        }
    }
}
