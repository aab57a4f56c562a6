/// <summary>
/// Healing entry of BattleRecord.revivalRecords, marked as applied after a skill or after an
/// attack.
/// </summary>
public class RevivalRecord:BaseEntity
{
	public int comboId;
	public int point;
	public int partyNumber;
	public RevivalType type;
	
	public enum RevivalType
	{
		AfterSkill,
		AfterAttack
	}
}
