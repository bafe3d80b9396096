// Part of the Kingstar stand-in (the KSFT API wrapper, namespace KSFT): the front-disconnected callback.
namespace KSFT
{
    public delegate void FrontDisconnected(int nReason);
}
