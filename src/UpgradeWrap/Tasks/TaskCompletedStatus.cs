namespace Syromex.UpgradeWrap.Tasks
{
    /// <summary>
    /// How a task ended; None until the task sets another status.
    /// </summary>
    public enum TaskCompletedStatus
    {
        None,
        Success,
        Failed,
        Cancelled,
        Timeout
    }
}
