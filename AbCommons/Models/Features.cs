namespace AbCommons.Models
{
    /// <summary>
    /// The feature flags that make up a program's licence kind (free, trial, lite, full).
    /// </summary>
    public class Features
    {
        public bool LiteRegistration { get; set; }
        public bool Advertisements { get; set; }
        public bool TipScreen { get; set; }
        public bool Expires { get; set; }
    }
}
