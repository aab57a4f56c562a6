/*
 * War details for a guild town: the war id, the player's participation status and a countdown.
 */
using System;

/**
 * 公会基地的战斗信息
 */
[Serializable]
public class GuildTownWarInfo : BaseEntity
{
    /* 
	 * 战争id
	 */
    public int warId;

    /**
	 * 玩家的战争参与状态
	 * 0,还没有表态
	 * 1.已经参与
	 * 2.不参与
	 * 查看native.master_switch.GUILD_WAR_NOT_APPLICABLE的含义
	 */
    public ParticipantStatus participantStatus;

    /**
	 * 倒计时
	 */
    public long time;




    /// <summary>
    /// Members take ordinals 0, 1 and 2 in declared order.
    /// </summary>
    public enum ParticipantStatus
    {
        Pendding,
        Joined,
        NotApplicable
    }
}
