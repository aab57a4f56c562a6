/// <summary>
/// Builds resource paths as building/ followed by the building type's enum name and the level, with
/// Fcs appended for the second variant.
/// </summary>
public class GuildBuildingUtils
{
	public GuildBuildingUtils ()
	{
	}

	public static string getBuildingPath(GuildBuildingType buildingType, int level) {
		return string.Format("building/{0}{1}", buildingType.ToString(), level);
	}

	public static string getBuildingFcsPath(GuildBuildingType buildingType, int level) {
		return string.Format("building/{0}{1}Fcs", buildingType.ToString(), level);
	}
}
