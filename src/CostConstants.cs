/// <summary>
/// Collects string keys, each starting with cost., that name cost settings. The class stores only
/// the names and reads no values. Its constructor does nothing, so all use goes through the static
/// readonly fields.
/// </summary>
public class CostConstants
{
    public CostConstants() { }

    public static readonly string COINBAG_COST = "cost.coinbag";

    public static readonly string MINE_ATTACK_COST = "cost.mineAttack";

    public static readonly string BASIC_SUMMON_COST = "cost.basicSummon";

    public static readonly string BASIC_SUMMON_DIAMOND_COST = "cost.basicDiamondSummon";

    public static readonly string HERO_SUMMON_STONE_COST = "cost.heroSummonStone";

    public static readonly string HERO_SUMMON_DIAMOND_COST = "cost.heroSummonDiamond";

    public static readonly string STAMINA_COST = "cost.stamina";

    public static readonly string ARENA_TICKET_COST = "cost.arenaTicket";

    public static readonly string CONTINUOUS_WIN_COST = "cost.continuousWin";

    public static readonly string GEAR_MATERIAL_COST = "cost.gearMaterial";

    /// <summary>
    /// The key is spelled diamonCoin as written, and lookups must use the string exactly.
    /// </summary>
    public static readonly string DIAMON_COIN_COST = "cost.diamonCoin";

    public static readonly string ARENA_REFRESH_COST = "cost.arenaRefresh";

    public static readonly string NAME_CHANGE_COST = "cost.nameChange";

    public static readonly string GEAR_MAKE_COST = "cost.gearMake";

    /// <summary>
    /// The field name says DIAMOND but the key text says diamon, so code matching by key must use
    /// the string as written.
    /// </summary>
    public static readonly string DIAMOND_GEAR_MATERIAL_COST = "cost.diamonGearMaterial";

    /// <summary>
    /// This is a refund entry, yet it shares the cost. prefix with the other keys.
    /// </summary>
    public static readonly string GEAR_RECYCLE_REFUND = "cost.gearRecycleRefund";

    public static readonly string DUNGEON_KEY_COST = "cost.dungeonKey";

    public static readonly string INVI_POTION_COST = "cost.inviPotion";
}
