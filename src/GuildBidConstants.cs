/// <summary>
/// Collects string keys, each starting with bid., that name bid size settings for tickets, stamina,
/// coin bags, summon items, diamonds, continuous wins, gear material and dungeon keys.
/// </summary>
public class GuildBidConstants
{
    public GuildBidConstants() {}

    public static readonly string TICKET_SIZE = "bid.ticketSize";

    public static readonly string STAMINA_SIZE = "bid.staminaSize";

    /// <summary>
    /// The key text uses coinbagSize in lower case, unlike the field name.
    /// </summary>
    public static readonly string COIN_BAG_SIZE = "bid.coinbagSize";

    public static readonly string SUMMONCHARM_SIZE = "bid.summoncharmSize";

    public static readonly string SUMMONSTONE_SIZE = "bid.summonstoneSize";

    public static readonly string DIAMOND_SIZE = "bid.diamondSize";

    public static readonly string CONTINUOUS_WIN_SIZE = "bid.continuousWinSize";

    public static readonly string GEAR_MATERIAL_SIZE = "bid.gearMaterialSize";

    public static readonly string DUNGEON_KEY_SIZE = "bid.dungeonKeySize";
}
