/// <summary>
/// Three guild states: ApplyEnabled (the default), ApplyDisabled and ReachFull.
/// </summary>
public enum GuildStatus
{
	ApplyEnabled,
	ApplyDisabled,
	ReachFull
}
