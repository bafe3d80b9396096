/*
 * Carries per-instance creation data from Adator.Create to the component's static Create method,
 * including the handler-registration delegate.
 */
using DataAdaptor;

namespace CSharpAdaptor
{
    public class CREATE_INFO
    {
        public string sComName;
        public string sInstanceName;
        public string sInfo;
        public CSharpUIData uiData = null;
        public setfuncCB pSetFuncCB = null;
        public string sModuleName;
        public bool bSyncCreate = false;
    }
}
