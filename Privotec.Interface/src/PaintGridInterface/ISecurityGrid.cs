using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface;

/// <summary>
/// 每类Grid的特殊需求
/// </summary>
public interface ISecurityGrid
{
    #region Properties

    /// <summary>
    /// 判断Grid中是否含有重复的Security
    /// </summary>
    bool IsSecurityRepeatable { get; set; }

    /// <summary>
    /// 每个Grid的DisplayName
    /// </summary>
    string DisplayName { get; set; }

    /// <summary>
    /// 所有需要显示的Security （表头指定）
    /// </summary>
    List<Security> DisplayedSecurities { get; set; }

    /// <summary>
    /// 本地化存储的Security
    /// （除板块页面存私有Securities并本地化， 其余页面数据从Grid里面获取）
    /// </summary>
    List<Security> LocalSecurities { get; }

    /// <summary>
    /// 默认展示证券
    /// </summary>
    List<Security> DefaultLocalSecurities { get; }

    /// <summary>
    /// 设置本地化存储的证券
    /// </summary>
    /// <param name="securities"></param>
    void OutSetLocalSecurities(List<Security> securities);

    /// <summary>
    /// 设置本地化存储的证券
    /// </summary>
    /// <param name="securities"></param>
    void InnerSetLocalSecurities(List<Security> securities);

    /// <summary>
    /// Grid所属的板块信息（板块页面PaintGridBlock属性为真实的板块信息，其余页面为GridBlock属性为null）
    /// </summary>
    Block GridBlock { get; set; }

    /// <summary>
    /// Markets associated with this grid's local securities.
    /// </summary>
    List<Market> LocalMarkets { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// grid定位
    /// </summary>
    /// <param name="args"></param>
    void DealLocation(KeyboardElfResultCastArgs args);

    /// <summary>
    /// 注册页面方法的方法
    /// </summary>
    /// <param name="value"></param>
    void RegisterFunction(IPaintGridFunction value);

    /// <summary>
    /// 停止数据流
    /// </summary>
    void PushStop();

    /// <summary>
    /// 跳行情主页
    /// </summary>
    void GotoQuotationPage();

    #endregion
}
