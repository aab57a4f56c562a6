/*
 * A stored fight between two users, with its full BattleResult and the winning side.
 */
using System;

[Serializable]
public class BattleReplay:BaseEntity
{
	/*
	 * 左边玩家
	 */
	public User leftPlayer;
	/*
	 * 右边玩家
	 */
	public User rightPlayer;

	public BattleResult battleResult;
	
	public int time;
	
	public bool isLast;
	
	public bool leftPalyerWin;
}
