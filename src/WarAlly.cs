using System;

/**
 * 公会战的同盟
 */
[Serializable]
public class WarAlly : BaseEntity
{
    public Guild guild;

    public WarSide side;

    public AllyInvitationStatus invitationStatus;

    /// <summary>
    /// Resources offered to the ally with the invitation; may be null.
    /// </summary>
    public GuildStoreroom giftPack;
}
