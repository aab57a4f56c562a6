using System;

namespace Model
{
    /**
     * 入会申请（邮件内容）；id 为申请 id
     */
    [Serializable]
    public class GuildJoinApplication : BaseEntity
    {
        public string userName;

        /// <summary>
        /// The applicant's salary (身价).
        /// </summary>
        public int salary;

        public string guildName;
    }
}
