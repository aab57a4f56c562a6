using System;

/**
 * 公会每日任务：各资源已收集的数量（满 5 完成）
 */
[Serializable]
public class GuildDailyTask
{
    public int wood;
    public int mineral;
    public int crystal;
    public int diamond;

    public bool isFinished;

    /// <summary>
    /// Copies the fresh values into this instance.
    /// </summary>
    public void update(GuildDailyTask guildDailyTask)
    {
        wood = guildDailyTask.wood;
        mineral = guildDailyTask.mineral;
        crystal = guildDailyTask.crystal;
        diamond = guildDailyTask.diamond;
        isFinished = guildDailyTask.isFinished;
    }
}
