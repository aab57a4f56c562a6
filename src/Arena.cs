/// <summary>
/// Serializable arena entry with its name, remaining time, guild-arena flag and top reward card.
/// </summary>
[System.Serializable]
public class Arena:BaseEntity
{
	/*
	 * 擂台的名称，其值从多语言文化资源包配置文件中获取
	 */
	public string name;
	/*
	 * 剩余时间
	 */
	public string remainTime;
	
	/*
	 * 大擂台是用于公会战的
	 */
	public bool guildArena;
	/*
	 * 冠军奖励的卡牌
	 */
	public Card topRewardCard;
}
