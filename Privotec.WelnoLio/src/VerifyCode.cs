/*
 * Defines the result codes of a verification: negative values mean failure, zero plain success,
 * and positive values success with a condition attached to the account.
 */
using Privotec.MqApi;
using Privotec.WelnoLio.GMSClientSDK;
using Serilog;
using System.Security.Cryptography;
using System.Windows;

namespace Privotec.WelnoLio
{
    internal enum VerifyCode
    {
        not_allow_cur_client_version = -3,      //客户端版本不匹配
        fail_reach_upper_limit = -2,            //验证失败, 注册账号达到上限（设备在线数过多）
        fail = -1,                              //验证失败
        ok = 0,                                 //验证成功
        ok_user_not_registered = 1,             //验证成功, 用户未注册同花顺账号
        ok_internal_user = 2,                   //验证成功, 同花顺内部测试号
        ok_test_user = 3,                       //验证成功, 只能进入模拟盘，不能进入实盘
    }
}
