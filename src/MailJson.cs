using System;

/**
 * 邮件
 */
[Serializable]
public class MailJson : BaseEntity
{
    /// <summary>
    /// The names are sent as the "type" request parameter.
    /// </summary>
    public enum MailType
    {
        System,
        Guild,
        Bid,
        Reward,
        User
    }

    public enum UserMailStatus
    {
        Unread,
        Read
    }

    /// <summary>
    /// What the mail is about; it decides how the details screen reads content and data.
    /// </summary>
    public enum MailActivity
    {
        BidAcceptance,
        BidFine,
        JoinGuildApplication,
        InviteGuildApplication,
        DailyGuildExpenses,
        WarAllyInvitation,
        GuildResource,
        MineAmbush
    }

    public User sender;

    /// <summary>
    /// Sending time, epoch milliseconds.
    /// </summary>
    public long date;

    public string subject;

    /// <summary>
    /// Text, or a JSON object for the application and expenses mails.
    /// </summary>
    public string content;

    /// <summary>
    /// JSON payload (WarAlly, GuildStoreroom, MineDespoilResult) for some activities.
    /// </summary>
    public string data;

    public UserMailStatus status;

    public MailType mailType;

    public MailActivity mailActivity;
}
