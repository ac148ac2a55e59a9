namespace AbGui.NotifyIcon
{
    /// <summary>
    /// What a balloon shows.
    /// </summary>
    public class BalloonModel
    {
        public bool IsMainButtonVisible { get; set; } = true;
    }
}
