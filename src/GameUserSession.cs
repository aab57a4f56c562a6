using System;
using System.Collections.Generic;

/// <summary>
/// The logged-in player's state, shared by every screen. The per-mode tables hold a key for every
/// QuestMode from the start, and their lists are changed in place, never replaced.
/// </summary>
public class GameUserSession
{
	private static GameUserSession instance;

	public SessionUser sessionUser;
	public UserProperties userProperties = new UserProperties();
	public UserStoreroom userStoreroom = new UserStoreroom();
	/// <summary>
	/// Null when the player is not banned.
	/// </summary>
	public UserBanInfo userBanInfo;
	/// <summary>
	/// Null when the player is in no guild.
	/// </summary>
	public Guild guild;
	/// <summary>
	/// Whether the player is the president of guild.
	/// </summary>
	public bool isGuildAdmin;
	/// <summary>
	/// The red envelope waiting to be opened, 0 for none.
	/// </summary>
	public int redEnvelopeId;

	public Dictionary<QuestMode, List<Card>> cardsData = new Dictionary<QuestMode, List<Card>>();
	public Dictionary<QuestMode, PartyInfo> partyInfoData = new Dictionary<QuestMode, PartyInfo>();
	/// <summary>
	/// Template ids of the cards in the mode's parties.
	/// </summary>
	public Dictionary<QuestMode, HashSet<int>> inPartyCardsData = new Dictionary<QuestMode, HashSet<int>>();

	public static GameUserSession Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameUserSession();
			}
			return instance;
		}
	}

	/// <summary>
	/// Drops the session; the next Instance is a fresh one.
	/// </summary>
	public static void reset()
	{
		instance = null;
	}

	private GameUserSession()
	{
		foreach (QuestMode questMode in Enum.GetValues(typeof(QuestMode)))
		{
			cardsData.Add(questMode, new List<Card>());
			partyInfoData.Add(questMode, new PartyInfo());
			inPartyCardsData.Add(questMode, new HashSet<int>());
		}
	}

	public bool IsInGuild()
	{
		return guild != null;
	}

	/// <summary>
	/// Whether the player belongs to that guild (false for no guild).
	/// </summary>
	public bool IsInGuild(Guild otherGuild)
	{
		return guild != null && otherGuild != null && guild.id == otherGuild.id;
	}

	/// <summary>
	/// Whether the player is that guild's president.
	/// </summary>
	public bool IsGuildAdmin(Guild otherGuild)
	{
		return isGuildAdmin && IsInGuild(otherGuild);
	}
}
