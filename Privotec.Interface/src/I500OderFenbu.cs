/*
 * Exposes a write-only flag; implementers receive the value but offer no getter.
 */
namespace Privotec.Interface
{
    public interface I500OderFenbu
    {
        bool IsI500OderFenbu { set; }
    }
}
