/// <summary>
/// One effect within a SkillRecord, with its skill type and the side it applies to.
/// </summary>
public class SkillOperation:BaseEntity
{
	public int sign;
	/** * 技能组合效果标记号*/	
	public int point;
	/** * 技能组合影响的对象*/	
	public SkillType	skillType;
	/** * 技能组合影响的卡牌数目*/
	public SkillApplyParty skillApplyParty;
}
