/*
 * Mirrors the guild tab table for hotel tabs: the static constructor registers six display names
 * once, and getEumValues returns the entry for a tab, throwing KeyNotFoundException for any tab
 * not listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotelTabEnumValues {
    private static readonly Dictionary<HotelTabEnum, HotelTabEnumValues> DATA;
    public readonly string name;

    private HotelTabEnumValues(string name)
    {
        this.name = name;
    }

    static HotelTabEnumValues()
    {
        DATA = new Dictionary<HotelTabEnum, HotelTabEnumValues>();

        initEnumDatas(HotelTabEnum.CardMarket, "英雄招募");
        initEnumDatas(HotelTabEnum.Shop, "商店");
        initEnumDatas(HotelTabEnum.GuildRanking, "公会排名");
        initEnumDatas(HotelTabEnum.HeroRanking, "英雄排名");
        initEnumDatas(HotelTabEnum.AloneHeroRanking, "孤胆英雄");
        initEnumDatas(HotelTabEnum.SearchHero, "寻找英雄");
    }

    private static void initEnumDatas(HotelTabEnum enumBase, string name)
    {
        HotelTabEnumValues enumV = new HotelTabEnumValues(name);

        DATA.Add(enumBase, enumV);        

    }

    /// <summary>
    /// Returns the shared instance, so callers get the same name object for a tab each time.
    /// </summary>
    public static HotelTabEnumValues getEumValues(HotelTabEnum enumBase)
    {
        return DATA[enumBase];
    }
}
