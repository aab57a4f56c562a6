// 擂台上的排名信息
[System.Serializable]
public class ArenaRanking:BaseEntity
{
	/*
	 * 在擂台上的玩家
	 */
	public User user;
	/*
	 * 排名
	 */
	public int rankNumber;
	/*
	 * 总战斗力
	 */
	public int might;
}
