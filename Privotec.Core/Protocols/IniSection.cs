namespace Privotec.Core.Protocols
{
    /// <summary>An ini section's values by key.</summary>
    public class IniSection : Dictionary<string, string>
    {
    }
}
