using System;
using Privotec.Core;
using Privotec.UI;
#if !SE
#endif
using System.Net.NetworkInformation;
using System.Windows;
using Flight.API;
using System.Windows.Controls;
using Privotec.Util;
using System.Collections.Concurrent;

namespace Jalsavan.Sdk
{
    public static class JalsavanSdkHelper
    {
        private static Version OsVer = null;

        public static long to_garvitia_time(DateTime date_time)
        {
            return (date_time.Minute & (int.MaxValue >> 25)) |
                ((date_time.Hour & (int.MaxValue >> 26)) << 6) |
                ((date_time.Day & (int.MaxValue >> 26)) << 11) |
                ((date_time.Month & (int.MaxValue >> 27)) << 16) |
                (((date_time.Year - 1900) & (int.MaxValue >> 23)) << 20);
        }

        public static DateTime from_garvitia_time(long lTime)
        {
            long iMinute = (lTime & (int.MaxValue >> 25));
            long iHour = ((lTime >> 6) & (int.MaxValue >> 26));
            long iDay = ((lTime >> 11) & (int.MaxValue >> 26));
            long iMon = ((lTime >> 16) & (int.MaxValue >> 27));
            long iYear = (((lTime >> 20) & (int.MaxValue >> 23)) + 1900);
            return new DateTime((int)iYear, (int)iMon, (int)iDay, (int)iHour, (int)iMinute, 0);
        }

        public static long from_garvitia_time_with_long(long lTime)
        {
            long iMinute = (lTime & (int.MaxValue >> 25));
            long iHour = ((lTime >> 6) & (int.MaxValue >> 26));
            long iDay = ((lTime >> 11) & (int.MaxValue >> 26));
            long iMon = ((lTime >> 16) & (int.MaxValue >> 27));
            long iYear = (((lTime >> 20) & (int.MaxValue >> 23)) + 1900);
            return iYear * 100000000 + iMon * 1000000 + iDay * 10000 + iHour * 100 + iMinute;
        }

        public static ConvertTimeArg GetTimeConvertArg(Privotec.Core.Security sourceSecurity, bool showExchangeTime, Privotec.Core.Security targetSecurity)
        {
            ConvertTimeArg arg = new ConvertTimeArg();
            arg.TimeZone = TimeZoneMarketInfoService.instance.GetTimeZone(sourceSecurity);
            arg.IsDayLight = TimeZoneMarketInfoService.instance.GetTimeDayLights(sourceSecurity);
            if (showExchangeTime)
            {
                arg.TimeZoneConvert = TimeZoneMarketInfoService.instance.GetTimeZone(targetSecurity);
                arg.IsDayLightConvert = TimeZoneMarketInfoService.instance.GetTimeDayLights(targetSecurity);
            }
            else
            {
                arg.TimeZoneConvert = -28800;
                arg.IsDayLightConvert = false;
            }
            return arg;
        }

        public static ConvertTimeArg GetTimeConvertArg(int sourceTimeZone, bool IsDayLight, bool showExchangeTime, Privotec.Core.Security targetSecurity)
        {
            ConvertTimeArg arg = new ConvertTimeArg();
            arg.TimeZone = sourceTimeZone;
            arg.IsDayLight = IsDayLight;
            if (showExchangeTime)
            {
                arg.TimeZoneConvert = TimeZoneMarketInfoService.instance.GetTimeZone(targetSecurity);
                arg.IsDayLightConvert = TimeZoneMarketInfoService.instance.GetTimeDayLights(targetSecurity);
            }
            else
            {
                arg.TimeZoneConvert = -28800;
                arg.IsDayLightConvert = false;
            }
            return arg;
        }

#region  获取windows版本名字

        public static string GetWindowsVersionName()
        {
            WinVersion ver = GetWindowsVersion();
            return ver.ToString();
        }

        public static WinVersion GetWindowsVersion()
        {
            GetWindowsVersionInfo();

            if (OsVer != null)
            {
                int major = OsVer.Major;
                int minor = OsVer.Minor;

                switch (major)
                {
                    case 6:
                        switch (minor)
                        {
                            case 0:
                                return WinVersion.Windowsvista;
                            case 1:
                                return WinVersion.Windows7;
                            case 2:
                                return WinVersion.Windows8;
                            case 3:
                                return WinVersion.Windows8_1;
                            default:
                                return WinVersion.Windows7;
                        }
                    case 10:
                        return WinVersion.Windows10;
                    default:
                        return WinVersion.WindowsNext;
                }
            }

            return WinVersion.WindowsNext;
        }

        public static Version GetWindowsVersionInfo()
        {
            try
            {
                if (OsVer == null)
                {
                    OsVer = Environment.OSVersion.Version;
                }
            }
            catch { }
            
            return OsVer;
        }

        public static string GetWindowsVersionStr()
        {
            try
            {
                return Environment.OSVersion.Version.ToString();
            }
            catch { return "UnKnown"; }
        }

        public static string GetSystemName()
        {
            try
            {
                return Environment.OSVersion.VersionString;
            }
            catch
            {
                return "Windows";
            }
        }
#endregion

    }
}
