using System;

/**
 * 玩家的入会申请记录
 */
[Serializable]
public class GuildMemberApplication : BaseEntity
{
    /// <summary>
    /// The guild applied to.
    /// </summary>
    public Guild guild;
}
