/// <summary>
/// Declares no members; LomTmxHandler builds the path tag sprites.
/// </summary>
[System.CLSCompliant(false)]
public class PathTagUtils
{
}
