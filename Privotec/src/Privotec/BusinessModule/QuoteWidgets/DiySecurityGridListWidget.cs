using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The watch-list grid of a layout (WidgetKeys.DiySecurityGridList): the user's watch list of
    /// its first watch-list type (BlockSecurityRequestManager) with the latest prices. A picked row
    /// goes to its window as the keyboard elf's picks do (keyboard_elf_result_cast).
    /// </summary>
    public class DiySecurityGridListWidget : QuoteListWidget, IDiySecurityGridListType, IDiyWidget
    {
        private List<WatchListType> _watchListTypes = new List<WatchListType>();

        public double TransformWidth { get; set; }

        public List<WatchListType> WatchListTypes
        {
            get => _watchListTypes;
            set
            {
                _watchListTypes = value ?? new List<WatchListType>();
                Reload();
            }
        }

        public DiySecurityGridListType SecurityGridListType { get; set; }

        public bool IsDiyWidget { get; set; }

        protected override async Task<List<Security>> GetSecurities()
        {
            var window = Window.GetWindow(this) as LayoutWindow;
            var reply = await BlockSecurityRequestManager.GetSortSelfSecurities(_watchListTypes.FirstOrDefault(), window?.ID, IsDiyWidget, false, GetHashCode().ToString());
            return reply.securities;
        }

        protected override void OnPicked(Security security)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(new KeyboardElfResultCastArgs { NewSecurity = security, FromType = WhereFromType.IsFromList }, window);
            }
        }
    }
}
