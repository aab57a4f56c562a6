// 擂台上的公会排名信息
[System.Serializable]
public class ArenaGuildRanking:BaseEntity
{
	/*
	 * 公会
	 */
	public Guild guild;
	/*
	 * 排名
	 */
	public int rankNumber;
	/*
	 * 总战斗力
	 */
	public int totalMight;
}
