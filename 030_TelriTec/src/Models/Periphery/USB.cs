/*
 * Empty public model with only a parameterless constructor; it holds no data.
 */
namespace TelriTec.Models.Periphery
{
    public class USB
    {
        public USB()
        {
            
        }
    }
}
