// 一条擂台战绩记录
[System.Serializable]
public class UserArenaRecord:BaseEntity
{
	/*
	 * 玩家
	 */
	public User user;	
	
	/**
	 * 擂台战斗结果
	 */	
	public UserArenaRecordStatus status;
	
	
	/**
	 * 擂台战斗结果状态
	 */
	public enum UserArenaRecordStatus
	{
		/// <summary>
		/// Numeric values are fixed so they match the integers exchanged with the server;
		/// reordering or renumbering breaks decoding.
		/// </summary>
		NoAction=0//空战
		,Win=1//胜利
		,Lose=2//失败
	}
}
