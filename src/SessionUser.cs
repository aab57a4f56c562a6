using System;

/**
 * 当前登录的玩家
 */
[Serializable]
public class SessionUser : BaseEntity
{
    public string name;

    public string apiId;

    /// <summary>
    /// Set on login from the chosen server (LomServer name and id).
    /// </summary>
    public string zone;
    public int zoneId;

    public int salary;

    public LoginType loginType;

    public QuestMode questMode;

    public QuestStatus questStatus;

    /// <summary>
    /// Progress of the new-player guide; below 2 the guide is still running.
    /// </summary>
    public int userGuideIndex;
    public int userGuideStep;

    /// <summary>
    /// True once the player has renamed; later renames cost diamonds.
    /// </summary>
    public bool nameChanged;
}
