// Stand-in for the Proyecto26 RestClient library: the game names the Proyecto26 namespace in `using`
// lines only and calls nothing in it, so it holds nothing but this marker, which makes the namespace exist.
namespace Proyecto26
{
    internal static class Marker { }
}
