/*
 * Maps each guild tab enum value to its display name through a private table filled once by the
 * static constructor; getEumValues looks a tab up and throws KeyNotFoundException for any value
 * not registered there.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildTabEnumValues 
{
    private static readonly Dictionary<GuildTabEnum, GuildTabEnumValues> DATA;
    public readonly string name;

    private GuildTabEnumValues(string name)
    {
        this.name = name;
    }

    static GuildTabEnumValues()
    {
        DATA = new Dictionary<GuildTabEnum, GuildTabEnumValues>();

        initEnumDatas(GuildTabEnum.Info, "公会信息");
        initEnumDatas(GuildTabEnum.Members, "成员列表");
        initEnumDatas(GuildTabEnum.Warehouse, "公会仓库");
        initEnumDatas(GuildTabEnum.Bid, "拍卖");
        initEnumDatas(GuildTabEnum.Poll, "投票");
        initEnumDatas(GuildTabEnum.QuitGuild, "退出公会");
        initEnumDatas(GuildTabEnum.GuildList, "公会列表");
        initEnumDatas(GuildTabEnum.GuildApply, "创建公会");
        initEnumDatas(GuildTabEnum.War, "战争");
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated key, so registering a tab twice would
    /// fail the type initializer.
    /// </summary>
    private static void initEnumDatas(GuildTabEnum enumBase, string name)
    {
        GuildTabEnumValues enumV = new GuildTabEnumValues(name);

        DATA.Add(enumBase, enumV);
    }

    public static GuildTabEnumValues getEumValues(GuildTabEnum enumBase)
    {
        return DATA[enumBase];
    }
}
