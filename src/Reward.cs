using System;
using System.Collections.Generic;

/**
 * 奖励档位：战斗力或排名在 min 到 max 之间时获得 rewardItems
 */
[Serializable]
public class Reward : BaseEntity
{
    public enum Type
    {
        Might,
        Rank
    }

    public Type type;

    public int min;
    public int max;

    public List<RewardItem> rewardItems;
}
