/// <summary>
/// Holds key strings for guild building effects, grouped by building under the existing headers.
/// Keys ending in {0} are string.Format templates that take one argument, such as a level or index.
/// Keys without a placeholder name one fixed setting. The pattern is mixed within a building: the
/// alchemy workshop has an indexed production time but fixed exchange price and unit amounts. The
/// mystic pond likewise indexes only its interval.
/// </summary>
public class GuildBuildingEffectConstants
{
    public GuildBuildingEffectConstants() { }

    //============= 军备堂 ===================
    public static readonly string GUARDHOUSE_EFFECT = "guildBuildingEffect.guardhouse.effect.{0}";

    //============= 法师堂 ===================
    public static readonly string MAGEGUILD_EFFECT = "guildBuildingEffect.mageGuild.effect.{0}";

    //============= 药剂工坊 ===================
    public static readonly string ALCHEMYWORKSHOP_PRODUCTIONTIME = "guildBuildingEffect.alchemyWorkshop.productionTime.{0}";

    /// <summary>
    /// This key has no {0}, so a single exchange price is looked up regardless of index.
    /// </summary>
    public static readonly string ALCHEMYWORKSHOP_EXCHANGE_PRICE = "guildBuildingEffect.alchemyWorkshop.exchangePrice";

    /// <summary>
    /// The four unit-amount keys differ only in their last segment, naming the item produced.
    /// </summary>
    public static readonly string ALCHEMYWORKSHOP_UNIT_AMOUNT_DUNGEONKEY = "guildBuildingEffect.alchemyWorkshop.unitAmount.dungeonKey";

    public static readonly string ALCHEMYWORKSHOP_UNIT_AMOUNT_SUMMONCHARM = "guildBuildingEffect.alchemyWorkshop.unitAmount.summonCharm";

    public static readonly string ALCHEMYWORKSHOP_UNIT_AMOUNT_TICKET = "guildBuildingEffect.alchemyWorkshop.unitAmount.ticket";

    public static readonly string ALCHEMYWORKSHOP_UNIT_AMOUNT_GEARMATERIAL = "guildBuildingEffect.alchemyWorkshop.unitAmount.gearMaterial";

    //============= 向导工坊 ===================
    public static readonly string RESOURCEWORKSHOP_COST = "guildBuildingEffect.resourceWorkshop.cost";

    /// <summary>
    /// string.Format(RESOURCEWORKSHOP_RATE, 3) gives "guildBuildingEffect.resourceWorkshop.rate.3";
    /// the cost key above takes no argument.
    /// </summary>
    public static readonly string RESOURCEWORKSHOP_RATE = "guildBuildingEffect.resourceWorkshop.rate.{0}";

    public static readonly string RESOURCEWORKSHOP_TIME = "guildBuildingEffect.resourceWorkshop.time.{0}";

    //============= 集市 ===================
    public static readonly string MARKETPLACE_RATE = "guildBuildingEffect.marketplace.rate.{0}";

    /// <summary>
    /// This limit takes its own {0} argument, separate from the marketplace rate key above.
    /// </summary>
    public static readonly string MARKETPLACE_GUILD_RATE_LIMIT = "guildBuildingEffect.marketplace.guildRateLimit.{0}";

    //============= 灵泉 ===================
    public static readonly string MYSTICPOND_EFFECT_INTERVAL = "guildBuildingEffect.mysticPond.effect.interval.{0}";

    /// <summary>
    /// The amount keys take no argument, so each item amount stays fixed while the interval key
    /// varies by index.
    /// </summary>
    public static readonly string MYSTICPOND_EFFECT_AMOUNT_TICKET = "guildBuildingEffect.mysticPond.effect.amount.ticket";

    public static readonly string MYSTICPOND_EFFECT_AMOUNT_STAMINA = "guildBuildingEffect.mysticPond.effect.amount.stamina";

    public static readonly string MYSTICPOND_EFFECT_AMOUNT_COINBAG = "guildBuildingEffect.mysticPond.effect.amount.coinBag";

    public static readonly string MYSTICPOND_EFFECT_AMOUNT_SUMMONCHARM = "guildBuildingEffect.mysticPond.effect.amount.summonCharm";

    public static readonly string MYSTICPOND_EFFECT_AMOUNT_SUMMONSTONE = "guildBuildingEffect.mysticPond.effect.amount.summonStone";

    public static readonly string MYSTICPOND_EFFECT_AMOUNT_CONTINUOUSWIN = "guildBuildingEffect.mysticPond.effect.amount.continuousWin";

    public static readonly string MYSTICPOND_EFFECT_AMOUNT_GEARMATERIAL = "guildBuildingEffect.mysticPond.effect.amount.gearMaterial";

    public static readonly string MYSTICPOND_EFFECT_AMOUNT_DUNGEONKEY = "guildBuildingEffect.mysticPond.effect.amount.dungeonKey";
}
