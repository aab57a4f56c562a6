/// <summary>
/// Two task kinds, Main and GuildDaily; Main is the default.
/// </summary>
public enum TaskType
{
	Main,
	GuildDaily
}
