using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IIndicatorSelectorRegisterable
    {
        /// <summary>
        /// The function registered here runs once at start and again only
        /// after unregister and re-register.
        /// </summary>
        void RegisterFunction(IChartFunction value);//只会在每次的开始，注销和重新注册后执行一次的function
        List<IChartFunction> ListFunc { get; set; }
    }
}
