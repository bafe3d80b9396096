/*
 * Handler that receives a sender and its SecurityFieldAndLayouts arguments.
 */
using System.Windows;
using Privotec.Core;

namespace Privotec.Interface
{
    public delegate void security_field_changed_handler(object sender, SecurityFieldAndLayouts args);
}
