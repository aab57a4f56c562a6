using System;

/**
 * 玩家持有的属性（金币、钻石、体力等）
 */
[Serializable]
public class UserProperties
{
    public int coin;
    public int diamond;
    public int stamina;
    public int guildContrib;
    public int summonCharm;
    public int summonStone;

    /// <summary>
    /// Copies freshly fetched values into this (session) instance.
    /// </summary>
    public void update(UserProperties userProperties)
    {
        // Fields are copied one by one, so a field added to this class keeps its old value here
        // until it is also listed below.
        coin = userProperties.coin;
        diamond = userProperties.diamond;
        stamina = userProperties.stamina;
        guildContrib = userProperties.guildContrib;
        summonCharm = userProperties.summonCharm;
        summonStone = userProperties.summonStone;
    }
}
