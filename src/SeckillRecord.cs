/// <summary>
/// Instant-kill entry of BattleRecord.seckillRecords, with its combo id, point and party number.
/// </summary>
public class SeckillRecord:BaseEntity
{
	public int comboId;
	public int point;	
	public int partyNumber;
}
