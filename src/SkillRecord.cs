/*
 * One normal or skill attack: the acting card's position, the skill name and effect, and its list
 * of operations.
 */
using System;
using System.Collections.Generic;

/**
 * 普通攻击与技能攻击的记录
 */
[Serializable]
[CLSCompliant(false)]
public class SkillRecord:BaseEntity
{
	/**
	 * 卡牌在方阵中的位置  1，2，3，4，5
	 */
	public int cardIndex;
	/**
	 * 技能名称
	 */
	public String name;

	public String effect;

	/**
	 * 技能组合效果集合，每一项是一个包含3个参数的数组，第1个参数是技能组合类型，第二个参数是标记号，第三个参数是影响到的卡牌数目
	 */
	public List<SkillOperation> operations;

}
