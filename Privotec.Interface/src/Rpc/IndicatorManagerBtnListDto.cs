/*
 * Flattens an indicator manager's main and deputy toggle buttons into two protobuf string lists by
 * taking each button's Tag text, so the button set can cross the RPC boundary without WPF types.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public class IndicatorManagerBtnListDto
    {
        [ProtoMember(1)]
        public List<string> AllMainToggleBtnList { get; set; } = new List<string>();
        [ProtoMember(2)]
        public List<string> AllDeputyToggleBtnList { get; set; } = new List<string>();
        
        public static IndicatorManagerBtnListDto ToBtnList(IIndicatorManage indicatorManage)
        {
            var indicatorManageBtnListDto = new IndicatorManagerBtnListDto();
            // A null manager yields an empty DTO rather than null, so callers always receive lists
            // to read.
            if (indicatorManage == null)
            {
                return indicatorManageBtnListDto;
            }
            if (indicatorManage.AllMainToggleBtnList != null)
            {
                // The foreach casts each element to ToggleButton, so any other item type throws
                // InvalidCastException; buttons with a null Tag or empty Tag text are skipped,
                // while order and duplicates are kept.
                foreach (ToggleButton toggleButton in indicatorManage.AllMainToggleBtnList)
                {
                    if (toggleButton?.Tag == null)
                    {
                        continue;
                    }
                    var tagString = toggleButton.Tag.ToString();
                    if (!string.IsNullOrEmpty(tagString))
                    {
                        indicatorManageBtnListDto.AllMainToggleBtnList.Add(tagString);
                    }
                }
            }

            if (indicatorManage.AllDeputyToggleBtnList != null)
            {
                // Same filtering as the main list, applied to the deputy buttons.
                foreach (ToggleButton toggleButton in indicatorManage.AllDeputyToggleBtnList)
                {
                    if (toggleButton?.Tag == null)
                    {
                        continue;
                    }
                    var tagString = toggleButton.Tag.ToString();
                    if (!string.IsNullOrEmpty(tagString))
                    {
                        indicatorManageBtnListDto.AllDeputyToggleBtnList.Add(tagString);
                    }
                }
            }

            return indicatorManageBtnListDto;
        }
    }
}
