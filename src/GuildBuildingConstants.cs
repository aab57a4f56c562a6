/// <summary>
/// Holds guild building cost keys, most of them templates for string.Format. Build keys take one
/// argument, upgrade keys take two, and occupy and max-level keys take none.
/// </summary>
public class GuildBuildingConstants
{
    public GuildBuildingConstants() {}

    /// <summary>
    /// The {0} sits directly after build with no dot, so string.Format(BUILD_WOOD, "Mine") gives
    /// "guildBuildingCost.buildMine.Wood".
    /// </summary>
    public static readonly string BUILD_WOOD = "guildBuildingCost.build{0}Wood";

    public static readonly string BUILD_MINERAL = "guildBuildingCost.build{0}Mineral";

    public static readonly string BUILD_CRYSTAL = "guildBuildingCost.build{0}Crystal";

    public static readonly string BUILD_DIAMOND = "guildBuildingCost.build{0}Diamond";

    /// <summary>
    /// Two arguments are needed; for example, string.Format(UPGRADE_WOOD, "Mine", 2) gives
    /// "guildBuildingCost.upgradeMine.2.Wood".
    /// </summary>
    public static readonly string UPGRADE_WOOD = "guildBuildingCost.upgrade{0}.{1}.Wood";

    public static readonly string UPGRADE_MINERAL = "guildBuildingCost.upgrade{0}.{1}.Mineral";

    public static readonly string UPGRADE_CRYSTAL = "guildBuildingCost.upgrade{0}.{1}.Crystal";

    public static readonly string UPGRADE_DIAMOND = "guildBuildingCost.upgrade{0}.{1}.Diamond";

    public static readonly string UPGRADE_MAX_LEVEL = "guildBuildingCost.maxLevel";

    public static readonly string OCCUPY_WOOD = "guildBuildingCost.occupy.Wood";

    public static readonly string OCCUPY_MINERAL = "guildBuildingCost.occupy.Mineral";

    public static readonly string OCCUPY_CRYSTAL = "guildBuildingCost.occupy.Crystal";

    public static readonly string OCCUPY_DIAMOND = "guildBuildingCost.occupy.Diamond";
}
