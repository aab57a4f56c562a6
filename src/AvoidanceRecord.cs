/// <summary>
/// One dodge entry of BattleRecord.avoidanceRecords, with its combo id, party number and type.
/// </summary>
public class AvoidanceRecord
{
    public int comboId;
    public int partyNumber;
    public AvoidanceType type;
}
