/*
 * Reads and writes the implementer's configuration as a single string.
 */
namespace Privotec.Interface
{
    public interface IDiyConfig
    {
        string GetConfig();

        void SetConfig(string config);
    }
}
