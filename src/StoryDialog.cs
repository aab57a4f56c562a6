using System;
using System.Collections.Generic;

/**
 * 剧情中的一句对话
 */
[Serializable]
public class StoryDialog
{
    /**
     * 说话者类型：系统旁白或卡牌角色
     */
    public enum SpeakerType
    {
        System,
        Hero
    }

    public SpeakerType speakerType;

    /// <summary>
    /// The card that speaks; set for every speaker but System.
    /// </summary>
    public Card speakingCard;

    public string content;

    /// <summary>
    /// The opponent to fight after this line, or null for no fight.
    /// </summary>
    public User npc;

    /// <summary>
    /// Items given after this line (after the fight, if any); may be null.
    /// </summary>
    public List<StoryDialogItem> items;
}
