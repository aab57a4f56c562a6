using System;
using System.Collections.Generic;

/**
 * 玩家的公告列表
 */
[Serializable]
public class UserNoticeInfo
{
    public List<Notice> notices;

    public int unreadSize;
}
