using System;

/**
 * 抢红包记录
 */
[Serializable]
public class RedEnvelopeDetail : BaseEntity
{
    public User receivedUser;

    /// <summary>
    /// Diamonds received.
    /// </summary>
    public int amount;

    /// <summary>
    /// Receiving time, epoch milliseconds.
    /// </summary>
    public long receivedTimeLong;
}
