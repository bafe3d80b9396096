/*
 * Base Form for a Windows Forms component hosted by the adaptor. Init copies the adaptor's four
 * outgoing delegates, records the instance name, registers the four private CallBackHandle methods
 * as this instance's inbound handlers and sends GetEventList to the core. Until Init has run,
 * every outgoing helper returns CORE_CALL_ERR_UNINIT. Inbound calls reach the overridable Handle
 * methods, except the core's load and prepare-close messages, which map to OnInitComponet and
 * OnCloseComponent.
 */
using DataAdaptor;
using System.Collections.Generic;

namespace CSharpAdaptor
{
    public class WinFormComBase : System.Windows.Forms.Form
    {
        /// <summary>
        /// Filled by Init and used as the source name of each outgoing call.
        /// </summary>
        protected string m_strInstanceName;
        private funcHandleCB m_pEvent;
        private funcHandleCB m_pMethodSync;
        private funcHandleCB m_pMehtodAsync;
        private funcHandleCB m_pMehtodResp;
        public WinFormComBase()
        {
            m_pEvent = null;
            m_pMethodSync = null;
            m_pMehtodAsync = null;
            m_pMehtodResp = null;
        }
        
        /// <summary>
        /// The delegates are stored before CallMethod, which would otherwise return
        /// CORE_CALL_ERR_UNINIT, and the instance name is set before pSetFuncCB, because each
        /// handler is filed under that name.
        /// </summary>
        public void Init(ADAPTER_INFO adapterInfo, ref CREATE_INFO cInfo)
        {
            m_pEvent = adapterInfo.pEvent;
            m_pMethodSync = adapterInfo.pMethodSync;
            m_pMehtodAsync = adapterInfo.pMethodAsync;
            m_pMehtodResp = adapterInfo.pMethodResp;

            //初始化实例名
            m_strInstanceName = cInfo.sInstanceName;

            //注册回调到适配器
            cInfo.pSetFuncCB(m_strInstanceName, ComDefine.SET_EVENT_CB, CallBackHandleEvent);
            cInfo.pSetFuncCB(m_strInstanceName, ComDefine.SET_METHOD_CB, CallBackHandleMethod);
            cInfo.pSetFuncCB(m_strInstanceName, ComDefine.SET_METHOD_ASYNC_CB, CallBackHandleMethodAsync);
            cInfo.pSetFuncCB(m_strInstanceName, ComDefine.SET_METHOD_RESP_CB, CallBackHandleMethodResp);

            //向核心组件注册监听的事件
            CSharpUIData dataSetEvent = new CSharpUIData();
            // The default GetEventList yields an empty set, which is still sent with setevent.
            dataSetEvent.SetData(ComDefine.CORE_EVENT, GetEventList());
            CallMethod(ComDefine.Core, ComDefine.CORE_OPT_SETEVENT, dataSetEvent);
        }

        /// <summary>
        /// Subclasses override this to list the events the form wants; the base returns an empty
        /// set.
        /// </summary>
        public virtual SortedSet<string> GetEventList()
        {
            return new SortedSet<string>();
        }

        public string GetInstanceName()
        {
            return m_strInstanceName;
        }

        protected virtual int OnInitComponet()
        {
            return ComDefine.CORE_CALL_SUCCESS;
        }

        protected virtual int OnCloseComponent()
        {
            return ComDefine.CORE_CALL_SUCCESS;
        }

        /// <summary>
        /// Sends prepare_close_com to the core asynchronously; if Init never ran, the UNINIT result
        /// makes it call OnCloseComponent itself.
        /// </summary>
        protected virtual void PreClose()
        {
            int nRet = CallMethodASync(ComDefine.Core, ComDefine.CORE_OPT_PREPARE_CLOSE_COM, null);
            if (nRet == ComDefine.CORE_CALL_ERR_UNINIT)
            {
                OnCloseComponent();
            }
        }

        /// <summary>
        /// Wraps the event name, the level cast to long and the object name in an inner payload
        /// under the event key, then calls sub or unsub on the core; for example, COMPONENT level
        /// goes out as 1.
        /// </summary>
        protected int SubEvent(string sEventName, CoreEventLevel eventLevel, string sObjectName, bool bSub)
        {
            CSharpUIData infoData = new CSharpUIData();
            infoData.SetData(ComDefine.CORE_EVENTNAME, sEventName);
            infoData.SetData(ComDefine.CORE_EVENTLEVEL, (long)eventLevel);
            infoData.SetData(ComDefine.CORE_OBJECTNAME, sObjectName);

            CSharpUIData objData = new CSharpUIData();
            objData.SetDataShared(ComDefine.CORE_EVENT, ref infoData);
            return CallMethod(ComDefine.Core, bSub? ComDefine.CORE_OPT_SUBSCRIBE : ComDefine.CORE_OPT_UNSUBSCRIBE, objData);
        }
        
        protected int PostEvent(string sFuncName, CSharpUIData pParam)
        {
            if (m_pEvent == null)
            {
                return ComDefine.CORE_CALL_ERR_UNINIT;
            }
            // The destination name of a posted event is always empty.
            return m_pEvent("", m_strInstanceName, sFuncName, pParam);
        }

        protected int CallMethod(string sDestName, string sFuncName, CSharpUIData pParam)
        {
            if (m_pMethodSync == null)
            {
                return ComDefine.CORE_CALL_ERR_UNINIT;
            }
            return m_pMethodSync(sDestName, m_strInstanceName, sFuncName, pParam);
        }
        protected int CallMethodASync(string sDestName, string sFuncName, CSharpUIData pParam)
        {
            if (m_pMehtodAsync == null)
            {
                return ComDefine.CORE_CALL_ERR_UNINIT;
            }
            return m_pMehtodAsync(sDestName, m_strInstanceName, sFuncName, pParam);
        }
        protected int CallMethodResp(string sDestName, string sFuncName, CSharpUIData pParam)
        {
            if (m_pMehtodResp == null)
            {
                return ComDefine.CORE_CALL_ERR_UNINIT;
            }
            return m_pMehtodResp(sDestName, m_strInstanceName, sFuncName, pParam);
        }

        /// <summary>
        /// The base handlers do nothing and return success; override only the ones the form needs.
        /// </summary>
        protected virtual int HandleEvent(string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return ComDefine.CORE_CALL_SUCCESS;
        }
        protected virtual int HandleMethod(string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return ComDefine.CORE_CALL_SUCCESS;
        }
        protected virtual int HandleMethodAsync(string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return ComDefine.CORE_CALL_SUCCESS;
        }
        protected virtual int HandleMethodResp(string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return ComDefine.CORE_CALL_SUCCESS;
        }

        /// <summary>
        /// load_com_succ from the core is turned into OnInitComponet and never reaches HandleEvent.
        /// </summary>
        private int CallBackHandleEvent(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            if (sSrcName == ComDefine.Core && sFuncName == ComDefine.CORE_EVENT_LOAD_COM_SUCC)
            {
                return OnInitComponet();
            }
            return HandleEvent(sSrcName, sFuncName, pParam);
        }
        /// <summary>
        /// prepare_close_com from the core is handled by OnCloseComponent instead of HandleMethod.
        /// </summary>
        private int CallBackHandleMethod(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            if (sSrcName == ComDefine.Core && sFuncName == ComDefine.CORE_OPT_PREPARE_CLOSE_COM)
            {
                return OnCloseComponent();
            }
            return HandleMethod(sSrcName, sFuncName, pParam);
        }

        /// <summary>
        /// The destination name is discarded; handlers get only the source, the function name and
        /// the payload.
        /// </summary>
        private int CallBackHandleMethodAsync(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return HandleMethodAsync(sSrcName, sFuncName, pParam);
        }

        private int CallBackHandleMethodResp(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            return HandleMethodResp(sSrcName, sFuncName, pParam);
        }
    }
}
