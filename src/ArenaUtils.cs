/// <summary>
/// Holds the chosen arena and its id in static fields shared across scenes; setting the arena also
/// records the id that getSelectedArenaId returns.
/// </summary>
public class ArenaUtils
{
    private static int selectedArenaId;
    private static Arena selectedArena = null;

    public ArenaUtils()
    {
    }

    public static Arena getSelectedArena()
    {
        return selectedArena;
    }

    public static void setSelectedArena(Arena selectedArena)
    {
        ArenaUtils.selectedArena = selectedArena;
        // The arena must not be null, since its id is read here.
        setSelectedArenaId(selectedArena.id);
    }

    public static int getSelectedArenaId()
    {
        return selectedArenaId;
    }

    private static void setSelectedArenaId(int selectedArenaId)
    {
        ArenaUtils.selectedArenaId = selectedArenaId;
    }
}
