using Privotec.Core;
using Privotec.UI.StandardWindows;

namespace Privotec.Sdk
{
    /// <summary>
    /// Renaming a block (a user's security list): a name dialog filled with its name; saving with a
    /// name gives the block under that name, the same id.
    /// </summary>
    public class RenameBlockCtrl
    {
        public RenameBlockCtrl(Block block)
        {
            Block = block;
            ReNameWindow = new DialogWindow(DialogWindowType.Rename) { LeftButtonText = "保存" };
            ReNameWindow.TbReName.Text = block?.name ?? string.Empty;
            ReNameWindow.OnLeftButtonClick += () =>
            {
                string name = ReNameWindow.TbReName.Text.Trim();
                if (name.Length == 0)
                {
                    ReNameWindow.WarnText = "名称不能为空";
                    return;
                }
                Block = new Block(block?.id ?? 0, name);
                ReNameWindow.Close(StandardDialogResult.Ok);
            };
        }

        public DialogWindow ReNameWindow { get; }

        /// <summary>The block, under its new name once saved.</summary>
        public Block Block { get; private set; }
    }
}
