/// <summary>
/// Holds key strings for guild building garrison settings, grouped by building. Every key except
/// the alchemy workshop speedup is a string.Format template with one {0} argument. The speedup
/// percent key has no placeholder, so it names one fixed value.
/// </summary>
public class GuildBuildingGarrisonConstants
{
    public GuildBuildingGarrisonConstants() { }

    //============= 军备堂 ===================
    public static readonly string GUARDHOUSE_COIN = "guildBuildingGarrison.guardhouse.coin.{0}";

    //============= 名人堂 ===================
    public static readonly string HONORHALL_CONTINUOUSWIN = "guildBuildingGarrison.honorHall.continuousWin.{0}";

    //============= 祈愿池 ===================
    public static readonly string BLESSINGPOND_BUFF = "guildBuildingGarrison.blessingPond.buff.{0}";

    //============= 法师堂 ===================
    public static readonly string MAGEGUILD_STAMINA = "guildBuildingGarrison.mageGuild.stamina.{0}";

    //============= 药剂工坊 ===================
    public static readonly string ALCHEMYWORKSHOP_SPEEDUP_PERCENT = "guildBuildingGarrison.alchemyWorkshop.speedup.percent";
}
