/*
 * Rating scale; negative members mark a rating not yet loaded or unavailable.
 */
namespace VelneRa.Enums
{
    public enum UserRating
    {
        NotLoaded = -2,
        NotAvailable = -1,
        Bad = 0,
        Good = 100
    }
}
