/*
 * Turns skill operations into one effect sentence by looking up a format template keyed by sign
 * and skill type, then filling in the target party's description and the point value.
 */
using System.Collections.Generic;
using System.Text;

public class SkillUtils
{
	/// <summary>
	/// Keys join the sign's text with the SkillType name, so 1 and ATK give 1ATK; an unlisted pair
	/// such as -1 with Defence throws KeyNotFoundException.
	/// </summary>
	private static Dictionary<string, string> EFFECT_MAP;

	static SkillUtils() {
		EFFECT_MAP = new Dictionary<string, string>();
		EFFECT_MAP.Add("-1" + SkillType.HP, "减少{0}当前生命值的{1}%");
		EFFECT_MAP.Add("1" + SkillType.HP, "{0}的生命值提升{1}%");
		EFFECT_MAP.Add("-1" + SkillType.ATK, "降低{0}当前攻击力的{1}%");
		EFFECT_MAP.Add("1" + SkillType.ATK, "{0}的攻击力提升{1}%");
		EFFECT_MAP.Add("1" + SkillType.Defence, "{0}受到的伤害降低{1}%");
		EFFECT_MAP.Add("1" + SkillType.Revival, "{0}死亡时有机会以{1}%的生命值复活");
		EFFECT_MAP.Add("1" + SkillType.Avoidance, "团队有机会闪避敌人的攻击");
		EFFECT_MAP.Add("1" + SkillType.Seckill, "减少{0}总生命值的{1}%");
		EFFECT_MAP.Add("1" + SkillType.DoubleHit, "高昂的士气使得团队有机会发动两轮攻击");
		EFFECT_MAP.Add("-1" + SkillType.SkillEffect, "{0}的技能效果减弱{1}%");
		EFFECT_MAP.Add("1" + SkillType.SkillEffect, "{0}的技能效果加强{1}%");
	}

	public SkillUtils ()
	{
	}

	/// <summary>
	/// Phrases are joined with a full-width comma and closed with a full-width period; an empty
	/// list yields just the period.
	/// </summary>
	public static string getEffect(List<SkillOperation> operations) {
		var effect = new StringBuilder();
		foreach (var operation in operations) {
			var operationText = EFFECT_MAP[operation.sign.ToString() + operation.skillType];
			if (effect.Length > 0) {
				effect.Append("，");
			}
			var skillApplyPartyAttributes = SkillApplyPartyAttributes.For (operation.skillApplyParty);
			// Avoidance text has no placeholders, so it is appended unformatted.
			if (operation.skillType == SkillType.Avoidance) {
				effect.Append(operationText);
			} else {
				effect.Append(string.Format(operationText, skillApplyPartyAttributes.description, operation.point));
			}
		}
		effect.Append("。");
		return effect.ToString();
	}
}
