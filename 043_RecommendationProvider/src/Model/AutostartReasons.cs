namespace RecommendationProvider.Model
{
	/// <summary>
	/// Holds the reason texts shown for autostart recommendations. The strings are user-visible, so
	/// changing one changes what is displayed.
	/// </summary>
	public class AutostartReasons
	{
		public static string AUTOSTART_DUPLICATE = "Autostart Duplicate";
		public static string AUTOSTART_UNDELETED_TEMPORARY = "Undeleted temporary autostart entry";
		public static string AUTOSTART_UPDATECHECK = "Update check is triggered too often ";
		//deadreference is a shortcut to a target path that does not exist anymore 
		public static string AUTOSTART_DEADREFERENCE = "The target path does not exist";
	}
}
