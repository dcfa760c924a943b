namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Executor that passes its own document to the work it runs.
    /// </summary>
    public interface ISmartAsyncExecutor<TDocument>
    {
        Task<TResult> Run<TResult>(Func<TDocument, TResult> action);

        Task Run(Action<TDocument> action);
    }
}
