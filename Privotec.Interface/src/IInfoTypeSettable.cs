/*
 * Lets a host flag an industry news box and hand over info types, then await the returned task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IInfoTypeSettable
    {
        bool is_industry_news_box
        {
            set;
        }
        Task SetInfoTypes(List<InfoType> value);
    }
}
