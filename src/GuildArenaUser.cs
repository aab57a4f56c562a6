using System;

/**
 * 公会竞技场出战成员；id 为玩家 id
 */
[Serializable]
public class GuildArenaUser : BaseEntity
{
    /// <summary>
    /// A locked entry can no longer be removed.
    /// </summary>
    public bool locked;
}
