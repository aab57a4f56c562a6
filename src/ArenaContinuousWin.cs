// 擂台战胜场次奖励信息
[System.Serializable]
public class ArenaContinuousWin:BaseEntity
{
	/*
	 * 胜出场次
	 */
	public int time;
	/*
	 * 胜出场次奖励乘法比率
	 */
	public int rate;
}
