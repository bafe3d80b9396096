/*
 * Declares the event scope levels and the two delegate shapes used for message handlers and for
 * registering them.
 */
using DataAdaptor;

namespace CSharpAdaptor
{
    public enum CoreEventLevel
    {
        GLOBAL = 0,
        COMPONENT = 1,
        INSTANCE = 2,
    }


    public delegate int funcHandleCB(string sDestName, string sSrcName, string FuncName, CSharpUIData pParam);

    public delegate void setfuncCB(string sDestName, string sSrcName, funcHandleCB pCb);
}
