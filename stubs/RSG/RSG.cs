// Stand-in for the RSG promise library: the game names the RSG namespace in `using` lines only and
// calls nothing in it, so it holds nothing but this marker, which makes the namespace exist.
namespace RSG
{
    internal static class Marker { }
}
