/*
 * Sends a security, with optional keyboard result args that default to null.
 */
using System.Windows;
using Privotec.Core;

namespace Privotec.Interface
{
    public delegate void SendSecurityInfoMessage(Security security, KeyboardElfResultCastArgs _args = null);
}
