/*
 * Shows the certificates held by one broker account and lets the user extend or revoke them. The
 * list is loaded only when the control becomes visible: Refresh asks the trade caller service for
 * the certificates, turns each one into a CertInfo row and keeps that list in _certInfos. Both the
 * extend and revoke buttons call the service and, on success, start a new Refresh. Revoke also
 * uses _certInfos to tell whether the revoked certificate belongs to this device, and if so clears
 * the locally stored certificate setting.
 */
#nullable disable
namespace Flight.Product.SettlementQryAndPwdPage
{
  using Flight.Base;
  using Flight.Sdk;
  using Privotec.CompositeControl;
  using Privotec.Interface;
  using Privotec.Sdk;
  using Privotec.Sdk.ModuleModel;
  using Privotec.UI.Controls;
  using Privotec.Util;
  using System;
  using System.Collections.Generic;
  using System.Linq.Expressions;
  using System.Text;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// TradeCertQueryWidget.xaml 的交互逻辑
  /// </summary>
  public partial class TradeCertQueryWidget : UserControl
  {
    /// <summary>
    /// 资金账户
    /// </summary>
    public BrokerAccount BrokerAccount { get; set; }

    /// <summary>
    /// Holds the rows last shown. It starts empty, so a revoke before the first load finds no
    /// current-device match.
    /// </summary>
    private List<CertInfo> _certInfos = new List<CertInfo>();

    public TradeCertQueryWidget(BrokerAccount account)
    {
      this.BrokerAccount = account;

      this.InitializeComponent();

      // The constructor does not query. All loading comes from this handler, so rows appear only
      // once the control is shown.
      this.IsVisibleChanged += this.TradeCertQueryWidget_IsVisibleChanged;

      // 问号icon提示
      var privotecIcon = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(3, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
      this.gridIcon.Children.Add(privotecIcon);
      // An initial delay of 0 shows the tooltip at once, and a duration of int.MaxValue keeps it
      // open while the pointer stays on the icon.
      ToolTipService.SetShowDuration(privotecIcon, int.MaxValue);
      ToolTipService.SetInitialShowDelay(privotecIcon, 0);
      var sb = new StringBuilder();
      sb.Append("说明：\n");
      sb.Append("1、SSL安全认证，是基于国产密码技术的符合中国\n国家安全标准的一种安全加密通讯方式。\n");
      sb.Append("2、同一设备，同一个账户只能申请一张证书。\n");
      sb.Append("3、如确定设备不用，请通过证书注销功能注销证书\n，否则后期将可能影响新设备的证书申请。");
      privotecIcon.ToolTip = sb.ToString();
    }
    private async void TradeCertQueryWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Only a change to visible triggers a query. Hiding does nothing, and each later showing
      // queries again.
      if (!(bool)e.NewValue)
        return;

      await this.Refresh().ConfigureAwait(false);
    }

    private async Task Refresh()
    {
      // The service is looked up on every call rather than cached in a field.
      var result = await Jalsavan.Sdk.AppService.GetService<ITradeCallerService>().CertQuery(this.BrokerAccount);

      if (result.IsError)
      {
        // On error the certificate panel is hidden, but ItemsSource and _certInfos keep their
        // previous rows.
        this.txtErrMsg.Text = result.ErrorMsg;
        this.panelCert.Visibility = Visibility.Collapsed;
        return;
      }

      this.txtErrMsg.Text = string.Empty;
      this.panelCert.Visibility = Visibility.Visible;

      this.txtCertCount.Text = result.Data.Count.ToString();

      // 设置到视图
      var certInfos = new List<CertInfo>();
      foreach (var certModel in result.Data)
      {
        // For example, a current certificate with DeviceID "PC01" is shown with the current-device
        // suffix after "PC01", and other certificates show the bare DeviceID.
        string currDeviceFlag = certModel.IsCurrent ? "(当前设备)" : "";
        var certInfo = new CertInfo
        {
          Account = this.BrokerAccount.AccountID,
          CertID = certModel.CertID,
          DeviceFlag = certModel.DeviceID + currDeviceFlag,
          StartDate = certModel.CertStartTime.ToShortDateString(),
          ExpireDate = certModel.CertExpireTime.ToShortDateString(),
          IsCurrent = certModel.IsCurrent
        };

        // Expiry is compared with server time, not the local clock. An expire time equal to server
        // time already counts as expired, and an unexpired certificate gets an empty status.
        certInfo.CertStatus = certModel.CertExpireTime <= DateTimeService.ServerTime ? "已过期" : "";

        certInfos.Add(certInfo);
      }

      this.listCertInfos.ItemsSource = certInfos;
      // Stored for btnRevoke_Click, which looks up IsCurrent by certificate ID.
      this._certInfos = certInfos;
    }

    private async void btnDelay_Click(object sender, RoutedEventArgs e)
    {
      var result = await Jalsavan.Sdk.AppService.GetService<ITradeCallerService>().CertDelay(this.BrokerAccount);

      if (result.IsError)
        MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, Privotec.UI.TipIconKeys.Fail, null, 3);
      else
      {
        MessageTipWindowShow.GlobalTipShow("证书延期成功！", Privotec.UI.TipIconKeys.Success, null, 3);
        this.Refresh();
      }
      // This tracking event is sent whether the extension failed or succeeded.
      Flight.Sdk.CbasCenter.SendCbas(4389, FKeyInput.Right, FMouseInput.Left, new string[] { "期货交易", "账单查询及密码证书管理", "证书管理", "延期" });
    }

    private async void btnRevoke_Click(object sender, RoutedEventArgs e)
    {
      // CBAS埋点
      Flight.Sdk.CbasCenter.SendCbas(4390, FKeyInput.Right, FMouseInput.Left, new string[] { "期货交易", "账单查询及密码证书管理", "证书管理", "注销" });
      // One tracking event is sent before the dialog, then a different one for cancel or confirm.
      // Any result other than OK counts as cancel.
      if (DialogWindowShow.Show("注销证书后可能导致您的原有设备无法正常登录，请确认是否注销！", "提示", "确定", "取消", this.GetOwnerWindow(), null, true, false) != Privotec.UI.StandardWindows.StandardDialogResult.OK)
      {
        // CBAS埋点
        Flight.Sdk.CbasCenter.SendCbas(4391, FKeyInput.Right, FMouseInput.Left, new string[] { "期货交易", "账单查询及密码证书管理", "证书管理", "取消注销" });
        return;
      }
      // CBAS埋点
      Flight.Sdk.CbasCenter.SendCbas(4392, FKeyInput.Right, FMouseInput.Left, new string[] { "期货交易", "账单查询及密码证书管理", "证书管理", "确认注销" });

      // A Tag that is null or not a string yields null and takes the empty-ID branch below.
      string certID = (sender as Button).Tag as string;
      if (string.IsNullOrWhiteSpace(certID))
      {
        Privotec.CompositeControl.MessageTipWindowShow.GlobalTipShow("证书编号为空，注销失败！",
                           Privotec.UI.TipIconKeys.Fail, null, 3);
        return;
      }

      var args = new CertRevokeArg
      {
        BrokerAccount = this.BrokerAccount,
        CertID = certID
      };

      ResultInfo result = await Jalsavan.Sdk.AppService.GetService<ITradeCallerService>().CertRevoke(args);

      if (result.IsError)
        Privotec.CompositeControl.MessageTipWindowShow.GlobalTipShow(result.ErrorMsg,
                            Privotec.UI.TipIconKeys.Fail, null, 3);
      else
      {
        Privotec.CompositeControl.MessageTipWindowShow.GlobalTipShow("证书已注销！",
                            Privotec.UI.TipIconKeys.Success, null, 3);
        this.Refresh();

        // 注销成功之后清楚本地配置证书，避免程序无法跳出登录界面！
        if (this._certInfos.Find(x => x.CertID == certID && x.IsCurrent) != null)
        {
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.SMCert, string.Empty);
        }
      }
    }

    /// <summary>
    /// A display row. The dates are preformatted with ToShortDateString, so they follow the current
    /// culture's short date pattern.
    /// </summary>
    private class CertInfo
    {
      public string Account { get; set; }
      public string CertID { get; set; }
      public bool IsCurrent { get; set; }
      public string DeviceFlag { get; set; }
      public string StartDate { get; set; }
      public string ExpireDate { get; set; }
      public string CertStatus { get; set; }
    }
  }
}
