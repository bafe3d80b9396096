namespace Privotec.Core
{
    /// <summary>
    /// A node of the info (news and notices) tree: its id, name, the URL pattern of its items
    /// ("%3" stands for the item's date, yyyyMMdd) and its child nodes.
    /// </summary>
    public class InfoTreeNode
    {
        public InfoTreeNode(int id, string name, string url)
        {
            Id = id;
            Name = name ?? string.Empty;
            Url = url ?? string.Empty;
        }

        public int Id { get; }

        public string Name { get; }

        public string Url { get; }

        public List<InfoTreeNode> Children { get; } = new List<InfoTreeNode>();
    }
}
