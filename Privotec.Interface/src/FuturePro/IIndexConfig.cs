using Flight.Base;
using System.Linq;

namespace Privotec.Interface.FuturePro
{
    /// <summary>
    /// Configuration access for the A group of securities stored in the config document.
    /// </summary>
    public interface IIndexConfig
    {
        /// <summary>
        /// Group count is stored and returned as a string.
        /// </summary>
        string GetAGoupCount();
    
        /// <summary>
        //set outer value to the the member composed of inner list but the value ought to be string not list<string>
        /// </summary>
        /// <param name="value"></param>
        /// <returns>
        /// 值无变化 返回false
        /// 值有变化 返回true
        /// </returns>
        bool SetAGoupCount(string value);

        /// <summary>
        /// Builds the default configuration document when none is present.
        /// </summary>
        void Greate_Default_Doc();

        /// <summary>
        /// read from configxml
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        SecurityInformation GetSecurityInformation(int index);

        /// <summary>
        /// 设置A组单纯的设置股票代码和股票名字
        ///  `security_code,security_market,WhereFrom,security_name,index
        /// </summary>
        void SetA_One_Group(string security_code, string security_market, string security_name, string WhereFrom, int index);
    }
}
