/*
 * Plain EventArgs carrying what opening an indicator editor needs: the indicator's name and id,
 * its manager, four pack kind flags, the pack and page names and the current period. Every
 * property is get-only and set once by the constructor.
 */
using Privotec.Core;
using System;

namespace Privotec.Interface.CustomizedArgs
{
    public class OpenMyLanguageEditorArgs : EventArgs
    {
        /// <summary>
        /// The ten arguments are positional, with four strings and four booleans among them and
        /// indicatorId last, so two swapped arguments of the same type compile without complaint.
        /// </summary>
        public OpenMyLanguageEditorArgs(string indicatorName, IIndicatorManage indicatorManager, bool isSystemPack, bool isMainPack, bool isMyLanguagePack, bool isPythonPack, string packName, string pageName, Period period, string indicatorId)
        {
            this.IndicatorName = indicatorName;
            this.IndicatorManage = indicatorManager;
            this.IsSystemPack = isSystemPack;
            this.IsMainPack = isMainPack;
            this.IsMyLanguagePack = isMyLanguagePack;
            this.IsPythonPack = isPythonPack;
            this.PackName = packName;
            this.PageName = pageName;
            this.CurrentPeriod = period;
            this.IndicatorId = indicatorId;
        }

        public string IndicatorName { get; }

        public IIndicatorManage IndicatorManage { get; }

        public bool IsSystemPack { get; }

        public bool IsMainPack { get; }

        public bool IsMyLanguagePack { get; }

        public bool IsPythonPack { get; }

        public string PackName { get; }

        public string PageName { get; }

        public Period CurrentPeriod { get; }

        public string IndicatorId { get; }
    }
}
