/*
 * File names with a leading backslash, ready to append to a folder path.
 */
namespace RecommendationProvider.Model
{
    public class StaticStrings
    {
        public static string IgnoreListFile = @"\IgnoreList.json";
		public static string RunOnceJSONFileName = @"\TimeCheck.json";
	}
}
