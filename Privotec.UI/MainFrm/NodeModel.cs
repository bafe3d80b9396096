using System.Collections.ObjectModel;

namespace Privotec.UI.MainFrm
{
    /// <summary>
    /// A node of a name/value tree shown in a TreeView (a parsed message, for example): its name,
    /// its value, and its child nodes.
    /// </summary>
    public class NodeModel
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public ObservableCollection<NodeModel> ChildNodes { get; } = new ObservableCollection<NodeModel>();
    }
}
