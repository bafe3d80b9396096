namespace Privotec.Core.Protocols
{
    /// <summary>An ini file's sections by name, in file order.</summary>
    public class IniDictionary : Dictionary<string, IniSection>
    {
    }
}
