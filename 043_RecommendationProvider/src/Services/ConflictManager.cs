/*
 * Declares an internal class that has only an empty constructor and holds no state.
 */
namespace RecommendationProvider.Services
{
    class ConflictManager
    {
        public ConflictManager()
        {
        }
    }
}
