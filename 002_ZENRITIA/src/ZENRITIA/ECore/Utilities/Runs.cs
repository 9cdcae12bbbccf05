namespace ZENRITIA.ECore.Utilities;

public static class Runs
{
    /// <summary>
    /// Runs the work on a pool thread without waiting for it.
    /// </summary>
    public static void InThread(Func<Task> work) => Task.Run(work);
}
