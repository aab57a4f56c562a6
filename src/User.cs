using System;

/**
 * 玩家信息（其他玩家、成员、对手等）
 */
[Serializable]
public class User : BaseEntity
{
    public string name;

    /// <summary>
    /// Account id of the login platform.
    /// </summary>
    public string apiId;

    /// <summary>
    /// Name and id of the server (zone) the player plays on.
    /// </summary>
    public string zone;
    public int zoneId;

    /// <summary>
    /// 身价
    /// </summary>
    public int salary;

    /// <summary>
    /// 公会贡献
    /// </summary>
    public int guildContrib;

    /// <summary>
    /// 排名
    /// </summary>
    public int ranking;

    /// <summary>
    /// Last visit time in epoch milliseconds.
    /// </summary>
    public long lastVisitLong;

    /// <summary>
    /// Avatar image uri.
    /// </summary>
    public string avatar;

    /// <summary>
    /// Null when the player has no guild.
    /// </summary>
    public Guild guild;

    /// <summary>
    /// 队长卡牌
    /// </summary>
    public Card leader;
}
