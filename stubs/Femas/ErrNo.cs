// Stand-in for Femas.ErrNo (Femas trading API wrapper): the wrapper's result codes.
namespace Femas
{
    public static class ErrNo
    {
        public const int SUCCESS = 0;
        public const int DEFAULT_ERR = -1;
    }
}
