/*
 * One turn of a battle: the acting side, the attacking and defending party positions, the attack
 * value and the skill used, plus the revival, instant-kill and dodge events of that turn.
 */
using System;
using System.Collections.Generic;

/**
 * 一轮回合的过程
 */
[Serializable]
[CLSCompliant(false)]
public class BattleRecord:BaseEntity
{

	public ActionPlayer actionPlayer;
	
	/**
	 * 攻击解析的方阵进度
	 */
	public int atkParty;//1.2.3.4.
	
	/**
	 * 被攻击解析的方阵进度
	 */
	public int defenceParty;//1.2.3.4
	
	/**
	 * 攻击值
	 */
	public int atk;
	
	/**
	 * 技能
	 */
	public SkillRecord skill;
	
	/**
	 * 回复生命值
	 */
	public List<RevivalRecord> revivalRecords;	
	
	/**
	 * 秒杀记录
	 */
	public List<SeckillRecord> seckillRecords;	
	
	/**
	 * 闪避记录
	 */
	public List<AvoidanceRecord> avoidanceRecords;	
	
	/**
	 * 如果双击发生，此值为不为null
	 */
	public int? doubleHitComboId= null;

}
