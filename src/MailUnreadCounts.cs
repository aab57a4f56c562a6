using System;

/**
 * 未读邮件数量
 */
[Serializable]
public class MailUnreadCounts
{
    /// <summary>
    /// Total unread.
    /// </summary>
    public int size;

    public int systemSize;
    public int guildSize;
    public int bidSize;
    public int rewardSize;
}
