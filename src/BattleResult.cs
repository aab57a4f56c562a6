/*
 * Outcome of one battle: the win flag, the might breakdown, both sides' parties, the turn-by-turn
 * records and any rewards.
 */
using System;
using System.Collections.Generic;

/**
 * 封装战斗结果
 */
[Serializable]
[CLSCompliant(false)]
public class BattleResult:BaseEntity
{
	/// <summary>
	/// Outcome codes 0, 1 and 2, declared static readonly, so their values are read at run time and
	/// not inlined into callers.
	/// </summary>
	public static readonly int STATUS_RETREAT = 0;
    public static readonly int STATUS_WIN = 1;
    public static readonly int STATUS_LOSE = 2;

	/**
	 *是否是胜利，WHITE_VICTORY or NOT
	 */
	public bool isWinner;

	/**
	 * 如果说胜利，基础战斗力等于自身的战斗力，如果失败等于对方的战斗力
	 */
	public int baseMight;

	/**
	 * 如果战斗未胜利或者白企鹅作战
	 **/
	public int aliveMight;
	
	/**
	 * 连胜加成的战斗力
	 */
	public int cwMight;
	
	/**
	 * 总战斗力
	 */
	public int totalMight;
	
	/**
	 * 连胜加成奖励百分比
	 */
	public int cwRate;

	/**
	 * 攻击方的方队
	 */
	public Party[] attackerParties;
	/**
	 * 被攻击方的方队
	 */
	public Party[] defenderParties;
	/// <summary>
	/// Starts true, so a result can be skipped unless something sets it otherwise.
	/// </summary>
	public bool canSkip = true;

	/**
	 * 战斗回合
	 * @type {Array}
	 */
	public List<BattleRecord> battleRecord;
	/*
	 * 随机获得的物品
	 */
	public TileItem reward;
	
	/*
	 * 随机获得的物品数量
	 */
	public int rewardAmount;
	
	/*
	 * 获得的金币数目
	 */
	public int coin;

	/*
	 * 获得的召唤符数目
	 */
	public int summonCharm;

	/**
	 * * 进行战斗双方
	 */
	public Card card;
	public Gear gear;
	public int userTicket;
}
