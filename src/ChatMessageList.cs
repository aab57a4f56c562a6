using System;
using System.Collections.Generic;

[System.CLSCompliant(false)]
public class ChatMessageList : SortedList<ChatMessage, ChatMessage>
{
    private readonly object syncObject = new object();

    public ChatMessageList(int size) : base(new ChatMessageComparer())
    {
        this.Size = size;
    }

    public int Size { get; private set; }

    public void Add(ChatMessage chatMessage)
    {
        lock (syncObject)
        {
            // SortedList finds keys through the comparer, so a message with the same date, sender
            // and content as an existing one counts as present.
            if (!ContainsKey(chatMessage))
            {
                Add(chatMessage, chatMessage);
                // With Size 0 every added message is removed again at once.
                while (Count > Size)
                {
                    RemoveAt(Count - 1);
                }
            }
        }
    }

    public class ChatMessageComparer : IComparer<ChatMessage>
    {
        public int Compare(ChatMessage m1, ChatMessage m2)
        {
            // Arguments are reversed so later dates sort first, and RemoveAt(Count - 1) drops the
            // oldest. Messages of the same date are told apart by sender, then content.
            int result = m2.date.CompareTo(m1.date);
            if (result == 0)
            {
                result = string.CompareOrdinal(m1.sender, m2.sender);
            }
            if (result == 0)
            {
                result = string.CompareOrdinal(m1.content, m2.content);
            }
            return result;
        }
    }
}
