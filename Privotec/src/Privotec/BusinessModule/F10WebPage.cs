/*
 * Shows a security's F10 information page in an embedded Chromium browser hosted inside a Border.
 * The browser is created lazily, by SetCefWinformUrl or by the NavigateUrl setter, and both attach
 * the same FrameLoadEnd handler, which injects a script that hides the page's search bar.
 * SetCefWinformUrl builds a URL from the current security's market and code and navigates to it.
 * It runs when the control becomes visible, when the security changes while the control is
 * visible, and when the theme changes, so URLs that depend on the theme pick up the new color
 * parameter.
 */
using System;
using System.Windows.Controls;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Privotec.BusinessModule;

/// <summary>
/// 个股F10资料网页
/// </summary>
public class F10WebPage : UserControl, ISecuritySettable, IGroupable, INewThemeColorChangedInterface, IDisposable
{
    Border boder = new Border();
    string url = "http://basic.10jqka.com.cn/";
    public string NavigateUrl
    {
        set
        {
            // As in SetCefWinformUrl, a browser made here is placed in the border and gets the
            // FrameLoadEnd handler, so it is shown and the search bar script runs.
            if (_cefWinform == null)
            {
                _cefWinform = new CefWPFBrowser(DispatchType.Thread) { Background = Theme.Brushes[BrushKeys.Gray1], Url = url };
                boder.Child = _cefWinform;
                if (CefWPFBrowser.UseHwnd)
                    _cefWinform.CefWebBrowserHwnd.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(WebBrowser_FrameLoadEnd);
                else
                    _cefWinform.CefWebBrowser.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(WebBrowser_FrameLoadEnd);
            }
            _cefWinform.nagevite(value);
        }
    }
    public Core.Security _security = Core.Security.BadSecurity;
    public Core.Security security
    {
        get => _security;
        set
        {
            // Setting the same security again does nothing. A new one reloads at once only while
            // the control is visible; otherwise the next IsVisibleChanged to true loads it.
            if (_security == value)
                return;
            _security = value;
            if (IsVisible)
                SetCefWinformUrl();
        }
    }
    CefWPFBrowser _cefWinform;
    /// <summary>
    /// Walks every element in the document and sets display:none on those whose className equals
    /// the two-class string exactly, so elements with any extra class stay visible.
    /// </summary>
    const string WEB_HIDE_F10CONTROL = @"var aEle=document.getElementsByTagName('*');var result=[];for(var i=0;i<aEle.length;i++){if(aEle[i].className==""search fr""){　aEle[i].style=""display:none;""}}";//隐藏搜索栏
    public F10WebPage()
    {
        IsVisibleChanged += F10WebPage_IsVisibleChanged;
        Content = boder;
    }

    private void SetCefWinformUrl()
    {
        if (_cefWinform == null)
        {
            _cefWinform = new CefWPFBrowser(DispatchType.Thread, DispatchType.CefSync) { Background = Theme.Brushes[BrushKeys.Gray1], Url = url };
            boder.Child = _cefWinform;
            if (CefWPFBrowser.UseHwnd)
                _cefWinform.CefWebBrowserHwnd.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(WebBrowser_FrameLoadEnd);
            else
                _cefWinform.CefWebBrowser.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(WebBrowser_FrameLoadEnd);
        }
        // The browser is still created for a null or bad security, but no navigation happens, so
        // the previous page stays.
        if (Core.Security.IsNullOrBad(_security)) return;

        // This is the URL for markets not matched below: the base URL joined with the code. The
        // final else adds a trailing slash, giving base + code + '/'.
        var newUrl = System.IO.Path.Combine(url, _security.Code.ToString());

        string code = FuturesKindTypeClass.GetMainContractTypeStr(_security.Code.ToString());  //code对应的为合约类型 600016.SHAshare  code为600016

        if (_security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneofBonds() || _security.Market.IsOneOfStockB() || _security.Market.IsOneOf(Markets.UKQBYG))
        {
            if (Market.IsNullOrBad(_security.Market))
                return;

            int newId = _security.Market.ParentMarket.Info.OldID;


            // Stock, bond and the other listed market types use the parent market's old id as a
            // path segment, e.g. id n and code 600016 give base + 'n/600016/'.
            newUrl = url + newId.ToString() + "/" + _security.Code.ToString() + "/";
        }
        else if (_security.Market.IsHomeFutures())
            newUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.wenhua_list), _security.Code, ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "white" : "grey");
        else if (_security.Market.IsOption())//商品期权
        {
            var displayCode = _security.Code.ToString();
            if (_security.Market.Equals(Markets.SHANGFOption) || _security.Market.Equals(Markets.SHENFOption)) //沪深期权
            {
                // A null or empty display code keeps the raw code.
                var tmpDCode = CodeDBHelper.GetOptionDisplayCode(_security);
                if (!string.IsNullOrEmpty(tmpDCode))
                    displayCode = tmpDCode;
            }
            // The theme picks the last format argument: 'white' for ThemeLight and 'grey' for any
            // other theme.
            newUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.F10Option), displayCode, ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "white" : "grey");
        }
        else if (_security.Market.IsCMERealtimeMarket()) //sina全球期货现货
            newUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.sinaCMERealtimeMarket), _security.Market.IsNewMarket() ? (object)_security.Market : _security.Market.Info.OldID, _security.Code, ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "white" : "grey");
        else //指数 ？ 港股
            newUrl = newUrl + "/";

        _cefWinform.nagevite(newUrl);
    }

    private void F10WebPage_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
            SetCefWinformUrl();
    }

    void WebBrowser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
    {
        if (_cefWinform == null)
            return;
        // Runs each time a frame finishes loading, including reloads, and the script executes
        // asynchronously in the main frame.
        e.Browser.MainFrame.ExecuteJavaScriptAsync(WEB_HIDE_F10CONTROL, "about:blank", 1);
    }
    public WidgetGroup CastGroup { get; set; }
    public void HandleThemeColorChanged()
    {
        // Reloads so that URLs carrying the theme color parameter match the new theme.
        SetCefWinformUrl();
    }
    public void Dispose()
    {
        // Does nothing if no browser was ever created.
        _cefWinform?.CefDisposed();
    }
}
