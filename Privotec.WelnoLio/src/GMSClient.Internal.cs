/*
 * Lists the HTTP verbs a request can use; each member's Description attribute holds the verb text,
 * spelled the same as the member name.
 */
using Privotec.MqApi;
using Privotec.WelnoLio.GMSClientSDK;
using Newtonsoft.Json;
using Serilog;
using System.ComponentModel;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.WelnoLio
{
    #region gmsclient
    internal enum Method
    {
        [Description("GET")]
        GET,

        [Description("POST")]
        POST,

        [Description("PATCH")]
        PATCH
    }
    
    #endregion
}
