using Privotec.Core;
using Privotec.UI.StandardWindows;

namespace Privotec.Sdk
{
    /// <summary>
    /// Renames a block: a rename dialog holding the block's name; when it closes with the left
    /// (OK) button and a name that is not blank, Block is the block under the new name.
    /// </summary>
    public class RenameBlockCtrl
    {
        public RenameBlockCtrl(Block block)
        {
            Block = block;
            ReNameWindow = new DialogWindow(DialogWindowType.Rename);
            ReNameWindow.TbReName.Text = block?.name ?? string.Empty;
            ReNameWindow.Closed += (sender, e) =>
            {
                string name = ReNameWindow.TbReName.Text.Trim();
                if (ReNameWindow.DialogResult == StandardDialogResult.Left && block != null && name.Length > 0)
                    Block = new Block(block.id, name);
            };
        }

        public DialogWindow ReNameWindow { get; }

        public Block Block { get; private set; }
    }
}
