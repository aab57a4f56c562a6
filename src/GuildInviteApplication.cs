/*
 * Serializable mail payload for a guild invitation, carrying the guild's name and total salary.
 */
using System;

namespace Model
{
    /**
     * 公会邀请（邮件内容）；id 为邀请 id
     */
    [Serializable]
    public class GuildInviteApplication : BaseEntity
    {
        public string guildName;

        public int guildTotalSalary;
    }
}
