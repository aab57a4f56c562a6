// Stand-in for the QSDK namespace: the game names it in `using` lines only, so it holds nothing
// but this marker, which makes the namespace exist.
namespace QSDK
{
    internal static class Marker { }
}
