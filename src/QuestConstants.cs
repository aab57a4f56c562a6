/// <summary>
/// Holds three dotted quest keys: path interval size, stamina limit and a new-map enabled flag.
/// </summary>
public class QuestConstants
{
    public QuestConstants() {}

    public static readonly string PATH_INTERVAL_SIZE = "quest.pathIntervalSize";

    public static readonly string STAMINA_LIMIT = "quest.staminaLimit";

    public static readonly string NEW_MAP_ENABLED = "quest.newMapEnabled";
}
