using System;
using System.Collections.Generic;

/**
 * 公会
 */
[Serializable]
public class Guild : BaseEntity
{
    public string name;

    public GuildStatus status;

    /// <summary>
    /// 会长
    /// </summary>
    public User president;

    /// <summary>
    /// 总身价
    /// </summary>
    public int totalSalary;

    public int rank;

    public string qq;

    /// <summary>
    /// 公会公告
    /// </summary>
    public string notice;

    /// <summary>
    /// Members chosen for the guild arena.
    /// </summary>
    public List<GuildArenaUser> arenaUsers;

    /// <summary>
    /// True while the president poll is open.
    /// </summary>
    public bool pollEnabled;
}
