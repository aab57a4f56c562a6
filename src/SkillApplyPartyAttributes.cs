/*
 * Maps each of the six SkillApplyParty members to an isIndividual flag and a description,
 * registered once in the static constructor. For returns the matching entry, and it throws
 * KeyNotFoundException for any value cast outside the six members.
 */
using System;
using System.Collections.Generic;

 
/**
 * 技能作用方枚举
 */
public enum SkillApplyParty
{
	Self,Opponent,Leader,OpponentLeader,SelfAll,OpponentAll
}

/**
 * 技能作用方视图属性
 */
public class SkillApplyPartyAttributes 
{
	
    private static Dictionary<SkillApplyParty, SkillApplyPartyAttributes> DATA = new Dictionary<SkillApplyParty, SkillApplyPartyAttributes>();


    /**
     * 是否是作用给团队中个人的
     */
    public bool isIndividual;

    /**
     * 描述
     */
    public String description;

    static SkillApplyPartyAttributes()
    {
		// Only SelfAll and OpponentAll are registered with isIndividual true; the other four pass
		// false.
		init(SkillApplyParty.Self, false, "本方团队");
		init(SkillApplyParty.Opponent, false, "敌方团队");
		init(SkillApplyParty.Leader, false, "本方领军团队");
		init(SkillApplyParty.OpponentLeader, false, "敌方领军团队");
		init(SkillApplyParty.SelfAll, true, "本方团队（全体）");
		init(SkillApplyParty.OpponentAll, true, "敌方团队（全体）");
    }

    public SkillApplyPartyAttributes(
			bool isIndividual,
			String description)
    {
        this.isIndividual = isIndividual;
		this.description = description;
    }

    private static void init(SkillApplyParty item,
			bool isIndividual,
		    String description)
    {
        SkillApplyPartyAttributes record = new SkillApplyPartyAttributes(isIndividual,description);
        // Dictionary.Add throws on a duplicate key, so each member is registered only once.
        DATA.Add(item, record);
    }

    public static SkillApplyPartyAttributes For(SkillApplyParty item)
    {
        return DATA[item];
    }
}
