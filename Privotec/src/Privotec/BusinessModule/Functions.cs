/*
 * Func pairs an action with a string parameter and runs it through AdRequester's
 * function_todo_dic; Link and QuitProfile add display data on top.
 */
using System;

namespace Privotec.BusinessModule
{
    public class Func
    {
        public action FuncName { get; set; }

        public string Param { get; set; }

        /// <summary>
        /// 只需要运行相应的函数即可.
        /// </summary>
        public void DoAction(PassToFunction function)
        {
            // An action missing from the table is ignored. Param becomes the handler's first
            // argument, so for openUrl it is the url to open.
            if (AdRequester.getInstance().function_todo_dic.TryGetValue(this.FuncName, out var act))
            {
                act(this.Param, function);
            }
        }
    }

    public class Link : Func
    {
        public String Text { get; set; }
        public String FontColor { get; set; }
    }

    public class QuitProfile : Func
    {
        public String ForeColor { get; set; }
        public String ImageUrl { get; set; }
        public string AdUrl { get; set; }    
    }
}
