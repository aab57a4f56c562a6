/// <summary>
/// Collects quest reward keys, each starting with questReward. and ending in Amount. Together they
/// cover cards, tickets, stamina, coin bags, summon charms, summon stones, diamonds, continuous
/// wins and gear material.
/// </summary>
public class QuestRewardConstants
{
    public QuestRewardConstants() { }

    public static readonly string CARD_AMOUNT = "questReward.cardAmount";

    public static readonly string TICKET_AMOUNT = "questReward.ticketAmount";

    public static readonly string STAMINA_AMOUNT = "questReward.staminaAmount";

    /// <summary>
    /// The key text uses lower-case coinbagAmount while the other keys use camel case.
    /// </summary>
    public static readonly string COIN_BAG_AMOUNT = "questReward.coinbagAmount";

    public static readonly string SUMMONCHARM_AMOUNT = "questReward.summonCharmAmount";

    public static readonly string SUMMONSTONE_AMOUNT = "questReward.summonStoneAmount";

    public static readonly string DIAMOND_AMOUNT = "questReward.diamondAmount";

    public static readonly string CONTINUOUS_WIN_AMOUNT = "questReward.continuousWinAmount";

    public static readonly string GEAR_MATERIAL_AMOUNT = "questReward.gearMaterialAmount";
}
