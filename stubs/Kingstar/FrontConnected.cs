// Part of the Kingstar stand-in (the KSFT API wrapper, namespace KSFT): the front-connected callback.
namespace KSFT
{
    public delegate void FrontConnected();
}
