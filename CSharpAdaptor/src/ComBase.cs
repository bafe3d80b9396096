/*
 * Declares a component's members: setup through Init, lifecycle hooks, outgoing calls (PostEvent
 * and the CallMethod family) and the handlers the adaptor invokes. WPFComBase and WinFormComBase
 * define members with these same names and signatures.
 */
using DataAdaptor;
using System.Collections.Generic;

namespace CSharpAdaptor
{
    public interface ComBase
    {
        void Init(ADAPTER_INFO adapterInfo, ref CREATE_INFO cInfo);
        SortedSet<string> GetEventList();
        string GetInstanceName();
        int OnInitComponet();
        int OnCloseComponent();
        void PreClose();
        /// <summary>
        /// bSub chooses between subscribing to and unsubscribing from the named event at the given
        /// level.
        /// </summary>
        int SubEvent(string sEventName, CoreEventLevel eventLevel, string sObjectName, bool bSub);
        int PostEvent(string sFuncName, CSharpUIData pParam);
        int CallMethod(string sDestName, string sFuncName, CSharpUIData pParam);
        int CallMethodASync(string sDestName, string sFuncName, CSharpUIData pParam);
        int CallMethodResp(string sDestName, string sFuncName, CSharpUIData pParam);
        int HandleEvent(string sSrcName, string sFuncName, CSharpUIData pParam);
        int HandleMethod(string sSrcName, string sFuncName, CSharpUIData pParam);
        int HandleMethodAsync(string sSrcName, string sFuncName, CSharpUIData pParam);
        int HandleMethodResp(string sSrcName, string sFuncName, CSharpUIData pParam);
        /// <summary>
        /// The CallBackHandle methods have the funcHandleCB shape, so they can be stored as the
        /// instance's inbound handlers.
        /// </summary>
        int CallBackHandleEvent(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam);
        int CallBackHandleMethod(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam);
        int CallBackHandleMethodAsync(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam);
        int CallBackHandleMethodResp(string sDestName, string sSrcName, string sFuncName, CSharpUIData pParam);
    }
}
