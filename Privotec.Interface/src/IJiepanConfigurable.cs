/*
 * Implementers expose three read-write string properties: title, text_info and url.
 */
namespace Privotec.Interface
{
    public interface IJiepanConfigurable
    {
        string title { get; set; }
        string text_info { get; set; }
        string url { get; set; }
    }
}
