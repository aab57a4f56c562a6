using System;

/**
 * 封号信息
 */
[Serializable]
public class UserBanInfo
{
    public bool isBanned;

    /// <summary>
    /// End of the ban, epoch milliseconds.
    /// </summary>
    public long banToTimeLong;
}
