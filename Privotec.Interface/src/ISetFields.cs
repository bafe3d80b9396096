/*
 * Sets fields from a single string key.
 */
namespace Privotec.Interface
{
    public interface ISetFields
    {
        void SetFields(string Key);
    }
}
