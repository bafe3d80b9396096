/*
 * EventArgs with get-only properties, each set once by the constructor: the indicator name, the
 * IIndicatorManage receiver, four pack-kind flags, the pack name and the page name.
 */
using Drawing.Abstraction.Interface;
using System;

namespace Privotec.Interface
{
    public class OpenMyLanguageEditorArgs : EventArgs
    {
        /// <summary>
        /// 用于修改自定义指标代码编辑器
        /// </summary>
        public OpenMyLanguageEditorArgs(string indicatorName, IIndicatorManage indicatorManager, bool isSystemPack, bool isMainPack, bool isMyLanguagePack, bool isPythonPack, string packName, string pageName)
        {
            IndicatorName = indicatorName;
            IndicatorManage = indicatorManager;
            IsSystemPack = isSystemPack;
            IsMainPack = isMainPack;
            IsMyLanguagePack = isMyLanguagePack;
            IsPythonPack = isPythonPack;
            PackName = packName;
            PageName = pageName;
        }

        public string IndicatorName { get; }

        public IIndicatorManage IndicatorManage { get; }

        /// <summary>
        /// The four pack-kind flags are stored independently; nothing here requires exactly one of
        /// them to be true.
        /// </summary>
        public bool IsSystemPack { get; }

        public bool IsMainPack { get; }

        public bool IsMyLanguagePack { get; }

        public bool IsPythonPack { get; }

        public string PackName { get; }

        public string PageName { get; }
    }
}
