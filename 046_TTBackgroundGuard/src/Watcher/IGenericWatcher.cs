namespace TTBackgroundGuard.Watcher
{
    /// <summary>
    /// Every watcher is started once at startup and stopped on exit.
    /// </summary>
    internal interface IGenericWatcher
    {
        /// <summary>
        /// Will be called as soon as possible.
        /// </summary>
        void Start();
        /// <summary>
        /// will be called on quit.
        /// </summary>
        void Stop();
    }
}
