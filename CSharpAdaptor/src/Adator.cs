/*
 * Concrete singleton adaptor that loads managed components on demand. Create checks the component
 * and instance names, registers an empty handler entry and starts one STA background thread per
 * new instance. That thread loads the configured assembly and calls the public static Create of
 * the class named in the creation JSON, passing the adaptor delegates and the creation data. It
 * then runs a dispatcher loop. The component fills its handler entry through
 * CREATE_INFO.pSetFuncCB.
 */
using DataAdaptor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace CSharpAdaptor
{
    public class Adator : AdaptorBase
    {
        /// <summary>
        /// Guards the first construction in Instance.
        /// </summary>
        private static readonly object lockObj = new object();
        private static Adator instance = null;

        /// <summary>
        /// Instance names for which a loader thread was started; only the keys matter, and every
        /// value is null.
        /// </summary>
        Dictionary<string, Object> m_moduleinfo;
        /// <summary>
        /// Built on the first Create and shared by every component, since its delegates only call
        /// back into this adaptor.
        /// </summary>
        ADAPTER_INFO m_initInfo = null;

        private class AdaptorInfo
        {
            public ADAPTER_INFO InitInfo;
            public CREATE_INFO CreateInfo;

            public AdaptorInfo(ref ADAPTER_INFO adInfo, ref CREATE_INFO ctInfo)
            {
                InitInfo = adInfo;
                CreateInfo = ctInfo;
            }
        }

        private Adator():base()
        {
            m_moduleinfo = new Dictionary<string, Object>();
            this.m_initInfo = null;
        }

        /// <summary>
        /// The outer test skips the lock once the instance exists; the inner test stops two racing
        /// first callers from each building one.
        /// </summary>
        public static Adator Instance {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new Adator();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns -106 when the component has no module entry and -108 when the instance name is
        /// already registered. Otherwise it returns success as soon as the loader thread starts,
        /// before the component's own Create has run.
        /// </summary>
        public override unsafe int Create(string sComName, string sInstanceName, string sInfo, void* pParam)
        {
            CSharpUIData uiData = new CSharpUIData(pParam);
            string sModuleName = "";
            if (!GetModuleInfo(sComName, ref sModuleName))
            {
                return ComDefine.CORE_CALL_ERR_COMPONENT_NOTFIND;
            }
            if (IsInstanceExist(sInstanceName))
            {
                return ComDefine.CORE_CALL_ERR_INSTANCE_EXIST;
            }

            //构造适配器信息
            if (null == m_initInfo)
            {
                m_initInfo = new ADAPTER_INFO(new funcHandleCB(CallEvent),
                    new funcHandleCB(CallMethodSync),
                    new funcHandleCB(CallMethodAsync),
                    new funcHandleCB(CallMethodResp));
            }

            //设置回调函数到适配器
            INSTANCE_CALLBACK info = new INSTANCE_CALLBACK();
            SetInstanceInfo(sInstanceName, ref info);

            //调用模块组件C#的初始化接口.Create
            CREATE_INFO ctInfo = new CREATE_INFO();
            ctInfo.sComName = sComName;
            ctInfo.sInstanceName = sInstanceName;
            ctInfo.sInfo = sInfo;

            if (uiData != null)
            {
                ctInfo.uiData = uiData;
            }
            // The component calls this with its instance name, a slot selector and a handler,
            // which fills the entry registered above.
            ctInfo.pSetFuncCB = SetInstanceCallBack;
            ctInfo.sModuleName = sModuleName;

            LoadCom(m_initInfo, ctInfo);

            return ComDefine.CORE_CALL_SUCCESS;
        }

        private void DynamicInit(object obj)
        {
            AdaptorInfo adInfo = obj as AdaptorInfo;
            CSharpJson jsonInfo = new CSharpJson(adInfo.CreateInfo.sInfo);
            string strModuleName = adInfo.CreateInfo.sModuleName;
            string strNamespace = jsonInfo.GetValue("namespace", "");
            string strClassName = jsonInfo.GetValue("class", "");
            // The path is the application base directory plus the module name, and the type is
            // looked up as namespace.class from the sInfo JSON; if any piece is missing, nothing
            // is invoked.
            string strAssembly = AppDomain.CurrentDomain.BaseDirectory + "/" + strModuleName;
            if (File.Exists(@strAssembly))
            {
                Assembly asm = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + "/" + strModuleName);
                if (asm != null)
                {
                    Type utilClass = asm.GetType(strNamespace + "." + strClassName);
                    MethodInfo utilMethod = (utilClass != null) ? utilClass.GetMethod("Create", BindingFlags.Public | BindingFlags.Static) : null;// 获取类方法
                    if (utilMethod != null)
                    {
                        utilMethod.Invoke(null, new Object[] { adInfo.InitInfo, adInfo.CreateInfo });// 执行类方法
                    }
                }
            }
            // Keeps this STA thread pumping messages for windows the component created;
            // Dispatcher.Run returns only when the dispatcher shuts down.
            Dispatcher.Run();
        }

        private void LoadCom(ADAPTER_INFO InitInfo, CREATE_INFO CreateInfo)
        {
            if (!m_moduleinfo.ContainsKey(CreateInfo.sInstanceName))
            {
                AdaptorInfo adInfo = new AdaptorInfo(ref InitInfo, ref CreateInfo);
                Thread thread = new Thread(new ParameterizedThreadStart(DynamicInit));
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start(adInfo);
                m_moduleinfo[CreateInfo.sInstanceName] = null;
            }
        }

        public override unsafe int Close(string sComName, string sInstanceName, void* pParam)
        {
            CSharpUIData uiData = new CSharpUIData(pParam);
            return ComDefine.CORE_CALL_SUCCESS;
        }

        protected override AdaptorBase GetAdapterInstance()
        {
            return Instance;
        }

        protected override int TranslateMessage(string sDestName, string sSrcName, string sType, string sFuncName, CSharpUIData pParam, bool bAsyn)
        {
            return ComDefine.CORE_CALL_SUCCESS;
        }
    }
}
