/*
 * Holds the current option strategy and the selected models. Its methods change either of them,
 * and cancel or change the selected model.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IOptionStrategySecuritiesSettable
    {
        OptionStrategy CurOptionStrategy { get; set; }
        List<OptionStrategySelectModel> SelectModelList { get; set; }
        void ChangeOptionStrategy(OptionStrategy strategy);
        void ChangeSelectedModelList(List<OptionStrategySelectModel> selectModelList);
        void CancleOrChangeSelectedMoedl();
    }
}
