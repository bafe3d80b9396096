namespace Privotec.Core
{
    /// <summary>The info tree: its root nodes, with every node findable by id.</summary>
    public class InfoTree
    {
        public InfoTree(IEnumerable<InfoTreeNode> roots)
        {
            _roots = roots?.Where(n => n != null).ToList() ?? new List<InfoTreeNode>();
        }

        private readonly List<InfoTreeNode> _roots;

        /// <summary>The node with <paramref name="id"/> anywhere in the tree, or null.</summary>
        public InfoTreeNode GetTreeNode(int id)
        {
            var pending = new Stack<InfoTreeNode>(_roots);
            while (pending.Count > 0)
            {
                InfoTreeNode node = pending.Pop();
                if (node.Id == id)
                    return node;
                foreach (InfoTreeNode child in node.Children)
                    pending.Push(child);
            }
            return null;
        }
    }
}
