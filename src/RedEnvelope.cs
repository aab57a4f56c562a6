using System;
using System.Collections.Generic;

/**
 * 红包：玩家充值后分给公会成员的钻石
 */
[Serializable]
public class RedEnvelope : BaseEntity
{
    public User rechargeUser;

    /// <summary>
    /// Index of the recharge item in BuyConstants.ITEMS.
    /// </summary>
    public int itemIndex;

    public List<RedEnvelopeDetail> redEnvelopeDetails;
}
