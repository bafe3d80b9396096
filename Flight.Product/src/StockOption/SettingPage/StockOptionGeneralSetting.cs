/*
 * Backs the stock option general settings page. Each CheckBox with a Tag names a bool property of
 * GeneralSettingConfig: its starting state is read by reflection, and each toggle is written back
 * through ConfigAccessor and reported as a tracking event. The sound-type combo box selects the
 * item matching the saved text, saves new selections, and is enabled only while SoundNotify is on.
 * The constructor subscribes to DoubleCllickOp changes made elsewhere and Dispose removes that
 * subscription, so the owner must call Dispose.
 */
#nullable disable
namespace Flight.Product.StockOption.SettingPage
{
  using Flight.Sdk;
  using Privotec.Api.Quotes;
  using Privotec.Sdk;
  using System;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// StockOptionGeneralSetting.xaml 的交互逻辑
  /// </summary>
  public partial class StockOptionGeneralSetting : UserControl, IDisposable
  {
    public StockOptionGeneralSetting()
    {
      this.InitializeComponent();
      this.InitSoundTypeComboBox();
      this.InitControlChecked();

      // 保持与 期权交易->通用设置->下单成功后提示弹窗 checkbox 双击开仓状态同步
      Jalsavan.Sdk.AppService.ConfigAccessor.Subscribe<StockOptionConfig, bool>((s) => s.GeneralSetting.DoubleCllickOp, this.OnDoubleCllickOpChanged);
    }

    /// <summary>
    /// 初始化提示音类型下拉列表
    /// </summary>
    private void InitSoundTypeComboBox()
    {
      // FindName returns null when no element has this name, and then all sound-type setup is
      // skipped.
      this.cmbSoundType = this.FindName("cmbSoundType") as ComboBox;
      if (this.cmbSoundType != null)
      {
        string soundType = Flight.Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting.SoundType;
        
        foreach (ComboBoxItem item in this.cmbSoundType.Items)
        {
          // Items are matched by the text of their Content. If no item matches the saved value,
          // nothing is selected.
          if (item.Content.ToString() == soundType)
          {
            this.cmbSoundType.SelectedItem = item;
            break;
          }
        }
        
        // 同步提示音复选框状态
        this.cmbSoundType.IsEnabled = Flight.Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting.SoundNotify;
      }
    }

    /// <summary>
    /// 提示音类型选择改变事件
    /// </summary>
    private void cmbSoundType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // A cleared selection is neither saved nor reported.
      if (this.cmbSoundType.SelectedItem == null)
        return;
      
      string selectedSoundType = (this.cmbSoundType.SelectedItem as ComboBoxItem)?.Content.ToString();

      // 记录CBAS埋点
      Flight.Sdk.CbasCenter.SendCbas(18, FKeyInput.Right, FMouseInput.Left, new string[] { "股票期权交易", "通用设置", "交易提示音", selectedSoundType });

      // 保存设置
      Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, string>(s => s.GeneralSetting.SoundType, selectedSoundType);
    }

    private void OnDoubleCllickOpChanged()
    {
      // Reads the current config value rather than relying on the notification.
      this.ckDoubleCllickOp.IsChecked = Flight.Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting.DoubleCllickOp;
    }

    private void InitControlChecked()
    {
      foreach (CheckBox chk in this.FindLogicChildren<CheckBox>())
      {
        // Removing the handlers first keeps a repeated call from subscribing twice. Setting
        // IsChecked before re-adding them means loading a value does not save it back.
        chk.Checked -= this.CheckedHandle;
        chk.Unchecked -= this.CheckedHandle;
        // A CheckBox without a Tag keeps its XAML state and is never saved.
        if (chk.Tag != null)
        {
          chk.IsChecked = GetBoolValue(Flight.Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting, chk.Tag.ToString());
          chk.Checked += this.CheckedHandle;
          chk.Unchecked += this.CheckedHandle;
        }
      }
    }

    bool GetBoolValue(Flight.Sdk.GeneralSettingConfig generalSetting, string fieldName)
    {
      // A Tag naming no property yields false. A property that exists must be bool, or the cast
      // throws.
      PropertyInfo info = typeof(Flight.Sdk.GeneralSettingConfig).GetProperty(fieldName);
      return info != null && (bool)info.GetValue(generalSetting);
    }

    void SetBoolValue(string fieldName, bool value)
    {
      // Only these seven names are saved. Any other Tag writes nothing but still sends the
      // tracking event below.
      switch (fieldName)
      {
        case "SoundNotify":
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, bool>(s => s.GeneralSetting.SoundNotify, value);
          break;
        case "ClickMaxNum":
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, bool>(s => s.GeneralSetting.ClickMaxNum, value);
          break;
        case "DoubleCllickOp":
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, bool>(s => s.GeneralSetting.DoubleCllickOp, value);
          break;
        case "SuccessWindowTip":
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, bool>(s => s.GeneralSetting.SuccessWindowTip, value);
          break;
        case "OrderWinPosition":
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, bool>(s => s.GeneralSetting.OrderWinPosition, value);
          break;
        case "PositionDissection":
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, bool>(s => s.GeneralSetting.PositionDissection, value);
          break;
        case "LinkCode":
          Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<Flight.Sdk.StockOptionConfig, bool>(s => s.GeneralSetting.LinkCode, value);
          break;
      }

      // The event carries the property name and the value as "True" or "False".
      Flight.Sdk.CbasCenter.SendCbas(18, FKeyInput.Right, FMouseInput.Left, new string[]
          {
            "股票期权交易",
            "交易设置",
            "通用",
            fieldName, 
            value.ToString()
          });
    }

    private void CheckedHandle(object sender, RoutedEventArgs e)
    {
      CheckBox chk = sender as CheckBox;
      if (chk != null)
      {
        bool isChecked = chk.IsChecked.Value;
        string tag = chk.Tag.ToString();
        
        SetBoolValue(tag, isChecked);
        
        // 如果是SoundNotify复选框，同步更新提示音下拉框状态
        if (tag == "SoundNotify" && this.cmbSoundType != null)
        {
          this.cmbSoundType.IsEnabled = isChecked;
        }
      }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void Dispose()
    {
      // 保持与 期权交易->通用设置->下单成功后提示弹窗 checkbox 双击开仓状态同步
      Jalsavan.Sdk.AppService.ConfigAccessor.Unsubscribe<Flight.Sdk.StockOptionConfig, bool>((s) => s.GeneralSetting.DoubleCllickOp, this.OnDoubleCllickOpChanged);
    }
  }
}
