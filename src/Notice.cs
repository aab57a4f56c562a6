/*
 * A serializable announcement entity, including whether the user has read it.
 */
using System;

/**
 * 公告
 */
[Serializable]
public class Notice : BaseEntity
{
    public string title;

    public string content;

    public UserReadStatus readStatus;

    public DateTime date;
}
