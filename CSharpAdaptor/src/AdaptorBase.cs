/*
 * Bridges managed components and a native message router. Outgoing calls go from CallEvent,
 * CallMethodSync, CallMethodAsync or CallMethodResp through CallFrame, where the subclass's
 * TranslateMessage can stop them before Middle.dll's Call forwards them. Incoming calls enter
 * HandleCallback: the raw payload is wrapped as CSharpUIData, passes the singleton's
 * TranslateMessage and reaches DispatchMessage, which picks a handler from the per-instance
 * INSTANCE_CALLBACK table. That table gets its handlers through SetInstanceCallBack and loses
 * entries on unregister or a core close_com request. SetComConfigPath must come before Init,
 * because LoadComConfig reads the component-to-module map from that path.
 */
using DataAdaptor;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CSharpAdaptor
{
    public abstract class AdaptorBase
    {
        /// <summary>
        /// Lua script path read by LoadComConfig; it stays null until SetComConfigPath is called.
        /// </summary>
        private string m_sConfigPath;

        /// <summary>
        /// Maps component name to module file name; LoadComConfig fills it and GetModuleInfo reads
        /// it.
        /// </summary>
        private Dictionary<string, string> m_mapModuleInfo;
        /// <summary>
        /// Maps instance name to its inbound handlers; a present key marks the instance as
        /// registered, even while its handler slots are still null.
        /// </summary>
        private Dictionary<string, INSTANCE_CALLBACK> m_mapInstanceInfo;

        protected AdaptorBase()
        {
            m_mapModuleInfo = new Dictionary<string, string>();
            m_mapInstanceInfo = new Dictionary<string, INSTANCE_CALLBACK>();
        }

        /// <summary>
        /// Native forwarder; pParam is the raw payload taken from CSharpUIData.GetUiData.
        /// </summary>
        [DllImport("Middle.dll", EntryPoint = "Call")]
        public static extern unsafe int Call(string sDestName, string sSrcName, string sType, string FuncName, void* pParam, bool bAsyn);

        /// <summary>
        /// Always returns 0; an empty or unparsable configuration result simply leaves the module
        /// map empty.
        /// </summary>
        public int Init()
        {
            LoadComConfig();
            return 0;
        }

        public abstract unsafe int Create(string sComName, string sInstanceName, string sInfo, void* pParam);

        public abstract unsafe int Close(string sComName, string sInstanceName, void* pParam);

        public virtual int UnRegister(string sInstanceName, CSharpUIData pParam)
        {
            // The entry is removed before the core is told, so messages reaching this instance
            // during or after the call fail with CORE_CALL_ERR_INSTANCE_NULL.
            EraseInstanceInfo(sInstanceName);
            return CallMethodSync(ComDefine.Core, sInstanceName, ComDefine.CORE_OPT_UNREGISTER_COM, pParam);
        }

        protected abstract AdaptorBase GetAdapterInstance();

        /// <summary>
        /// Chooses the handler by message type. A method uses the async or sync slot according to
        /// bAsyn; event and result each use their own slot. An unknown instance gives -107, an
        /// unknown type gives -101, and a slot the component never set gives -100.
        /// </summary>
        protected virtual int DispatchMessage(string sDestName, string sSrcName, string sType, string sFuncName, CSharpUIData pParam, bool bAsyn)
        {
            INSTANCE_CALLBACK instCallback = new INSTANCE_CALLBACK();
            if (!GetInstanceInfo(sDestName, ref instCallback))
            {
                return ComDefine.CORE_CALL_ERR_INSTANCE_NULL;
            }
            funcHandleCB cb = null;
            if (sType == ComDefine.CORE_METHOD)
            {
                cb = bAsyn ? instCallback.MethodAsyncCallBack : instCallback.MethodSyncCallBack;
            }
            else if (sType == ComDefine.CORE_EVENT)
            {
                cb = instCallback.EventCallBack;
            }
            else if (sType == ComDefine.CORE_RESULT)
            {
                cb = instCallback.MethodRespCallBack;
            }
            else
            {
                return ComDefine.CORE_CALL_ERR_TYPE;
            }
            if (cb != null)
            {
                return cb.Invoke(sDestName, sSrcName, sFuncName, pParam);
            }
            return ComDefine.CORE_CALL_ERR_UNKNOWN;
        }

        /// <summary>
        /// Runs on every outgoing and incoming message before it is sent or dispatched; a negative
        /// return stops the message and becomes the result.
        /// </summary>
        protected abstract int TranslateMessage(string sDestName, string sSrcName, string sType, string sFuncName, CSharpUIData pParam, bool bAsyn);

        protected virtual int CallEvent(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return CallFrame(sDestName, sSrcName, ComDefine.CORE_EVENT, sFuncName, pParam, true);
        }

        protected virtual int CallMethodSync(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            // A close_com request whose source is the core drops the destination instance's entry
            // before forwarding, so later deliveries to it fail instead of reaching a closing
            // component.
            if (sFuncName == ComDefine.CORE_OPT_CLOSE_COM && sSrcName == ComDefine.Core)
            {
                OnComponentClose(sDestName);
            }
            return CallFrame(sDestName, sSrcName, ComDefine.CORE_METHOD, sFuncName, pParam, false);
        }
        protected virtual int CallMethodAsync(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return CallFrame(sDestName, sSrcName, ComDefine.CORE_METHOD, sFuncName, pParam, true);
        }
        protected virtual int CallMethodResp(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return CallFrame(sDestName, sSrcName, ComDefine.CORE_RESULT, sFuncName, pParam, true);
        }

        /// <summary>
        /// Shared outgoing path: TranslateMessage runs first, then the native Call; the native
        /// result is returned unchanged.
        /// </summary>
        private unsafe int CallFrame(string sDestName, string sSrcName, string sType, string sFuncName, CSharpUIData pParam, bool bAsyn)
        {
            int nRet = TranslateMessage(sDestName, sSrcName, sType, sFuncName, pParam, bAsyn);
            if (nRet < 0)
            {
                return nRet;
            }
            return Call(sDestName, sSrcName, sType, sFuncName, pParam.GetUiData(), bAsyn);
        }
        /// <summary>
        /// Runs TranslateMessage and DispatchMessage on the adaptor from GetAdapterInstance rather
        /// than on this object, so the singleton's instance table is the one consulted.
        /// </summary>
        public unsafe int HandleCallback(string sDestName, string sSrcName, string sType, string sFuncName, void* pParam, bool bAsyn)
        {
            CSharpUIData uiPayload = new CSharpUIData(pParam);
            AdaptorBase adapterInstance = GetAdapterInstance();
            if (adapterInstance == null)
            {
                return ComDefine.CORE_CALL_ERR_ADAPTER_NULL;
            }
            int nRet = adapterInstance.TranslateMessage(sDestName, sSrcName, sType, sFuncName, uiPayload, bAsyn);
            if (nRet < 0)
            {
                return nRet;
            }
            return adapterInstance.DispatchMessage(sDestName, sSrcName, sType, sFuncName, uiPayload, bAsyn);
        }

        public virtual void SetComConfigPath(string sCfgPath)
        {
            m_sConfigPath = sCfgPath;
        }

        protected virtual void OnComponentClose(string strInstanceName)
        {
            EraseInstanceInfo(strInstanceName);
        }
        
        protected virtual bool IsInstanceExist(string strInstanceName)
        {
            return m_mapInstanceInfo.ContainsKey(strInstanceName);
        }

        /// <summary>
        /// Registers a name only once; a second call with the same name returns false and keeps the
        /// existing entry.
        /// </summary>
        protected bool SetInstanceInfo(string strInstanceName, ref INSTANCE_CALLBACK saveInfo)
        {
            if (IsInstanceExist(strInstanceName))
            {
                return false;
            }
            m_mapInstanceInfo[strInstanceName] = saveInfo;
            return true;
        }

        protected bool GetInstanceInfo(string strInstanceName, ref INSTANCE_CALLBACK retInfo)
        {
            if (!m_mapInstanceInfo.ContainsKey(strInstanceName))
            {
                return false;
            }
            retInfo = m_mapInstanceInfo[strInstanceName];
            return true;
        }

        private bool EraseInstanceInfo(string strInstanceName) {
            if (m_mapInstanceInfo.ContainsKey(strInstanceName))
            {
                m_mapInstanceInfo.Remove(strInstanceName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts a handler into one slot of a registered instance's entry, chosen by sFuncName. The
        /// stored object is changed in place, so DispatchMessage sees the new handler. Unknown
        /// instance names or selectors are ignored.
        /// </summary>
        protected void SetInstanceCallBack(string sInstanceName, string sFuncName, funcHandleCB cb)
        {
            if (m_mapInstanceInfo.ContainsKey(sInstanceName))
            {
                INSTANCE_CALLBACK instCb = m_mapInstanceInfo[sInstanceName];
                if (sFuncName == ComDefine.SET_EVENT_CB)
                {
                    instCb.EventCallBack = cb;
                }
                else if (sFuncName == ComDefine.SET_METHOD_CB)
                {
                    instCb.MethodSyncCallBack = cb;
                }
                else if (sFuncName == ComDefine.SET_METHOD_ASYNC_CB)
                {
                    instCb.MethodAsyncCallBack = cb;
                }
                else if (sFuncName == ComDefine.SET_METHOD_RESP_CB)
                {
                    instCb.MethodRespCallBack = cb;
                }
            }
        }

        protected bool GetModuleInfo(string strComName, ref string strModuleName)
        {
            if (m_mapModuleInfo.ContainsKey(strComName))
            {
                strModuleName = m_mapModuleInfo[strComName];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the GetComponent function of the Lua script and parses the JSON result as an object
        /// whose members map component names to module names. One fixed value is replaced with the
        /// name from CFunction.GetModuleName.
        /// </summary>
        private void LoadComConfig()
        {
            string ret = "";
            CFunction.CallLua(m_sConfigPath, "GetComponent", "", ref ret);
            if (!String.IsNullOrEmpty(ret))
            {
                CSharpJson jsonDec = new CSharpJson();
                if (jsonDec.Parse(ret))
                {
                    Dictionary<string, CSharpJson> allObject = new Dictionary<string, CSharpJson>();
                    if (jsonDec.GetAllJsonObject(ref allObject))
                    {
                        foreach (KeyValuePair<string, CSharpJson> item in allObject)
                        {
                            string sValue = item.Value.GetValue("", "");
                            if (sValue == "qstudio.exe")
                            {
                                sValue = CFunction.GetModuleName();
                            }
                            m_mapModuleInfo[item.Key] = sValue;
                        }
                    }
                }
            }
        }
    }
}
