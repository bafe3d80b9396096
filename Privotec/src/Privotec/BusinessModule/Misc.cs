/*
 * Declares shared enums, interfaces, string constants and a delegate: app access states, function
 * and action kinds, operation error types, user-group names and a handler that receives one
 * resolved-data object.
 */
using Privotec.Core;

namespace Privotec.BusinessModule;

public enum AppAccessType
{
    NoPermission,//没有权限
    UsedOutTimes,//没时间,没次数了
    IsAccessable,//可以使用
    IsExpired,//过期了
    Default,
}

public enum Function
{ 
    Ad,//广告
    /// <summary>
    /// OpenUrl is given Ad's value 0, so both names mean the same member, and Quit continues from
    /// it as 1.
    /// </summary>
    OpenUrl = Ad,
    Quit,//退出
}



public interface IBuilder
{
    void Build();
}
public interface IOperation
{
    bool IsOperation { get; set; }
}
public interface IOperationFunction
{
    void set_function(Security security, double money);
}
public static class Operation
{
    public const string SuperTrans = "supertrans";
    public const string DefaultUserGroup = "Default";
    public const string TestUserGroup = "Test";
}
public enum OperationExceptionType
{
    NoAccessToken,
    AccessTokenUnvalid,
    NetWorkError,
    AbortByUser
}
public enum ParamName
{
    URLTEXT
}
public enum action
{
   openUrl,
   switchPage,
   nothing
}
public delegate void HttpGetEventHandler(object resolvedData);
