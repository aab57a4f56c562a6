/*
 * Holds one immutable chat message and treats two messages as equal when sender and content match
 * and their dates are close. A plain class with a numeric date carries the same fields for JSON
 * data.
 */
using System;
using UnityEngine;

public class ChatMessage : IEquatable<ChatMessage>
{
    public readonly DateTime date;
    public readonly string sender;
    public readonly string content;

    public ChatMessage(DateTime date, string sender, string content)
    {
        this.date = date;
        this.sender = sender;
        this.content = content;
    }

    public override int GetHashCode()
    {
        string str = sender + content + date.ToString(ChatRoomEngine.DATE_FORMAT);
        return str.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        // Any object that is not a ChatMessage, null included, compares unequal.
        return obj is ChatMessage && Equals((ChatMessage)obj);
    }

    public bool Equals(ChatMessage t)
    {
        // equals判断栏目：对比发言时间是否在30秒以内。
        return sender.Equals(t.sender) && content.Equals(t.content) && Math.Abs(DateUtils.diff(date, t.date).Seconds) < 30;
    }
}

public class ChatMessageJson {
    public long date;
    public string sender;
    public string content;
}
