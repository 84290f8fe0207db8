namespace Syromex.UpgradeWrap.Tasks
{
    /// <summary>
    /// None and Waiting are the states in which Cancel completes the task itself; a Running task
    /// must notice the cancel and complete on its own.
    /// </summary>
    public enum AsyncTaskState
    {
        None,
        Waiting,
        Running
    }
}
