/*
 * Small stateless helpers for the WPF client: an event argument carrying a bar button's name, the
 * machine's first IPv4 address, images loaded from the application directory, nearest-ancestor and
 * logical-descendant searches, and a reflection-based deep copy. Failures in the address lookup
 * and in copying a field are logged through APMLogger instead of thrown.
 */
using System;

using System.Collections;

using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;


using System.Net.Sockets;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Xml.Serialization;
using Flight.Base;
using Privotec.Util;
using Image = System.Windows.Controls.Image;

namespace Flight.Sdk;

public class BarButtonClickEventArgs : EventArgs
{
    public readonly string BtnName;

    public BarButtonClickEventArgs(string buttonname)
    {
        BtnName = buttonname;
    }
}

public static class FlightHelpers
{
    public static string GetLocalIP()
    {
        try
        {
            // Looks up this machine's own host name and returns its first IPv4 address; IPv6
            // entries are skipped, and an empty string means none was found or the lookup threw.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
        }
        catch (Exception ex)
        {
            APMLogger.AddTradeExceptionAndLocal(ex, "Helpers.GetLocalIP", ex.ToString()??"");
        }

        return string.Empty;
    }

    public static Image GetResImage(string path, double width, double height)
    {
        // The path is combined with the application base directory; a NaN width or height leaves
        // that size unset on the Image.
        var img = new BitmapImage(new Uri(Path.Combine(ApplicationHelper.BaseDirectory, path)));
        Image imageEx = new() { Source = img };
        if (!double.IsNaN(width))
            imageEx.Width = width;
        if (!double.IsNaN(height))
            imageEx.Height = height;

        return imageEx;
    }

    public static Image GetResImage(string path)
    {
        return GetResImage(path, double.NaN, double.NaN);
    }

    public static parent_type get_nearest_parent_with_type<parent_type>(DependencyObject child)
        where parent_type : class
    {
        var parent_dep_obj = default(parent_type);
        // Walks up the visual tree one parent per call and returns the first ancestor of the
        // requested type, or null at the root; the child itself is never tested.
        var parent = VisualTreeHelper.GetParent(child);
        if (parent == null)
            return default;
        if (parent is parent_type) return parent as parent_type;
        return get_nearest_parent_with_type<parent_type>(parent) ?? parent_dep_obj;
    }

    public static IEnumerable<T> Find_logic_children<T>(DependencyObject? root_object) where T : class
    {
        if (root_object == null) yield break;
        var childer = LogicalTreeHelper.GetChildren(root_object);
        foreach (var v in childer)
            if (v is DependencyObject)
            {
                var child = (DependencyObject)v;
                if (child != null && child is T) yield return child as T;

                // Matches are yielded parent before descendants; a seal member is still yielded
                // when it matches, but its children are not searched.
                if (!(child is ILogicSealMember) || !(child as ILogicSealMember).isLogicSealMember)
                    foreach (var obj in Find_logic_children<T>(child))
                        yield return obj;
            }
    }


    public static T? DeepCopy<T>(this T source)
    {
        // Null, strings and value types come back as they are, and an IList comes back as the same
        // reference; other types are rebuilt with a parameterless constructor, then field by
        // field.
        if (source is null || source is string || source.GetType().IsValueType) return source;
        //防止集合类型深度复制   

        if (source is IList) return source;

        var copyobj = Activator.CreateInstance(source.GetType());
        var fields = source.GetType()
            .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        foreach (var field in fields)
        {
            // A field that fails to copy is logged and keeps the new object's default, so the copy
            // can be partial.
            try
            {
                //尝试私有字段深度复制
                field.SetValue(copyobj, DeepCopy(field.GetValue(source)));
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "Helpers.DeepCopy", "深拷贝对象失败：" + ex.ToString());
            }
        }

        return (T?)copyobj;
    }


 
}
