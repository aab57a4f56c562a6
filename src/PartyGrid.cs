using System;

/**
 * 队伍中的一个格子
 */
[Serializable]
public class PartyGrid
{
    /// <summary>
    /// Null for an empty slot.
    /// </summary>
    public Card card;
}
