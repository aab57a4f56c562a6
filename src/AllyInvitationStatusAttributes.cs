/*
 * Maps each ally invitation status to its display text, held in one static table that the static
 * constructor fills before For first reads it.
 */
using System.Collections.Generic;

/**
 * 同盟邀请状态的显示文字
 */
public class AllyInvitationStatusAttributes
{
    /// <summary>
    /// Holds exactly the three statuses that the static constructor adds; a status added twice
    /// would make Dictionary.Add throw while the type initializes.
    /// </summary>
    private static Dictionary<AllyInvitationStatus, AllyInvitationStatusAttributes> DATA = new Dictionary<AllyInvitationStatus, AllyInvitationStatusAttributes>();

    public string desc;

    public AllyInvitationStatusAttributes(string desc)
    {
        this.desc = desc;
    }

    private static void init(AllyInvitationStatus status, string desc)
    {
        DATA.Add(status, new AllyInvitationStatusAttributes(desc));
    }

    /// <summary>
    /// Throws KeyNotFoundException for a status with no init call below.
    /// </summary>
    public static AllyInvitationStatusAttributes For(AllyInvitationStatus status)
    {
        return DATA[status];
    }

    static AllyInvitationStatusAttributes()
    {
        init(AllyInvitationStatus.Requested, "等待回应");
        init(AllyInvitationStatus.Confirmed, "已同意");
        init(AllyInvitationStatus.Rejected, "已拒绝");
    }
}
