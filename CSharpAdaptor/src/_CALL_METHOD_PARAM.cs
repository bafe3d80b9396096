/*
 * Groups a handler delegate with the destination, source, type, function name and payload of one
 * call; its private constructor copies each field from another instance.
 */
using DataAdaptor;

namespace CSharpAdaptor
{
    public class _CALL_METHOD_PARAM
    {
        funcHandleCB cb;
        string m_strDestName;
        string m_strSrcName;
        string m_strType;
        string m_strFuncName;
        CSharpUIData m_uiData;

        _CALL_METHOD_PARAM(_CALL_METHOD_PARAM obj)
        {
            cb = obj.cb;
            m_strDestName = obj.m_strDestName;
            m_strSrcName = obj.m_strSrcName;
            m_strType = obj.m_strType;
            m_strFuncName = obj.m_strFuncName;
            m_uiData = obj.m_uiData; 
        }
    }
}
