/*
 * A cell whose value is read and written asynchronously, as a task.
 */
namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface IAsyncParameterModel
    {
        MyStorageType Type { get; }

        Task<object> Value { get; set; }

        bool ReadOnly { get; }

        IEnumerable<object> Options { get; }
    }
}
