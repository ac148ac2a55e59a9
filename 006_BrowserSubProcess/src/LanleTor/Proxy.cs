namespace LanleTor {
    /// <summary>
    /// The proxy in use, with the sign-ins tried on it.
    /// </summary>
    public class Proxy {
        public int connectiontries;
    }
}
