namespace Privotec.Core
{
    /// <summary>
    /// A block (sector, watchlist, market list) of the quote server, named by its id. Blocks
    /// compare by id.
    /// </summary>
    public class Block : IEquatable<Block>
    {
        public Block(int id, string name)
        {
            this.id = id;
            this.name = name ?? string.Empty;
        }

        public readonly int id;

        public readonly string name;

        public bool Equals(Block other) => !ReferenceEquals(other, null) && id == other.id;

        public override bool Equals(object obj) => Equals(obj as Block);

        public override int GetHashCode() => id;

        public override string ToString() => name;
    }
}
