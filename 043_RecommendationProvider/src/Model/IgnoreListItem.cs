namespace RecommendationProvider.Model
{
    // this class is used to serialize the metadata of a recommendation to keep an ignore list for each tool over all crawls
    public class IgnoreListItem
    {
        // identifier for an item in the ignoreList
        public string Name { get; set; }

        // name of the category belonging to this ignore item (services, autostarts, performance)
        public Enums.RecommendationCategory Category { get; set; }

        // is this item ignored by the user
        public bool isIgnored { get; set; }
    }
}
