/// <summary>
/// Collects guild cost keys for two actions: adding an arena user and placing a bid. Each action
/// has one key for wood, mineral, crystal and diamond.
/// </summary>
public class GuildCostConstants
{
    public GuildCostConstants() { }

    public static readonly string ADD_ARENA_USER_WOOD = "guildCost.addArenaUserWood";

    public static readonly string ADD_ARENA_USER_MINERAL = "guildCost.addArenaUserMineral";

    public static readonly string ADD_ARENA_USER_CRYSTAL = "guildCost.addArenaUserCrystal";

    public static readonly string ADD_ARENA_USER_DIAMOND = "guildCost.addArenaUserDiamond";

    /// <summary>
    /// The bid keys mirror the four resources used by the arena user keys above.
    /// </summary>
    public static readonly string BID_WOOD = "guildCost.bidWood";

    public static readonly string BID_MINERAL = "guildCost.bidMineral";

    public static readonly string BID_CRYSTAL = "guildCost.bidCrystal";

    public static readonly string BID_DIAMOND = "guildCost.bidDiamond";
}
