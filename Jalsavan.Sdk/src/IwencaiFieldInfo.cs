/*
 * Holds one extend-block entry for a column id. The constructor copies each argument into the
 * public field of the same name, and the download reads these same names back from the stored
 * JSON.
 */
namespace Jalsavan.Sdk
{
    public class IwencaiFieldInfo
    {
        public IwencaiFieldInfo(string Chunk,int ChunkIndex,string Name,int Option,string Scheme,string ShowName  ,string IndexShowName ,string TimeStamp)
        {
            this.Chunk = Chunk;
            this.ChunkIndex = ChunkIndex;
            this.Name = Name;
            this.Option = Option;
            this.Scheme = Scheme;
            this.ShowName = ShowName;
            this.IndexShowName = IndexShowName;
            this.TimeStamp = TimeStamp;
        }
        public string Scheme = string.Empty;
        public string Chunk;
        public int ChunkIndex;
        public string Name;
        public int Option;
        public string ShowName;
        public string IndexShowName;
        public string TimeStamp;
    }
}
