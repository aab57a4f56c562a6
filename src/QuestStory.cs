using System;
using System.Collections.Generic;

/**
 * 任务剧情
 */
[Serializable]
public class QuestStory : BaseEntity
{
    /// <summary>
    /// Scenes not yet played, in order; the first one is the current one.
    /// </summary>
    public List<StoryScene> storyScenes;
}
