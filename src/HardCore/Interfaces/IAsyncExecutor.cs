namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Runs work on the thread that owns the model and hands its result back as a task.
    /// </summary>
    public interface IAsyncExecutor
    {
        Task<T> Run<T>(Func<T> action);

        Task Run(Action action);
    }
}
