using System.Collections.Generic;

// 返回给玩家的擂台信息
[System.Serializable]
public class UserArenaInfo:BaseEntity
{
	/*
	 * 排名
	 */
	public int rankNumber;
	/*
	 * 总战斗力
	 */
	public int might;
	
	/*
	 * 战斗力的百分比
	 */
	public int mightOfGuild;	
	/**
	 * 胜利场次
	 */
	public int win;
	/**
	 * 失败场次
	 */
	public int lose;
	/*
	 * 剩余时间
	 */
	public string remainTime;
	
	/*
	 * 是否已发放奖励
	 * 0 表示未发放
	 * 1 表示已发放
	 */
	public int issuedReward;
	/*
	 * 擂台战绩记录
	 */
	public List<UserArenaRecord> arenaRecords;
}
