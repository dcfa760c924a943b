/*
 * Selects the elements with the given guids, as a task.
 */
namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface ISimpleSelector
    {
        Task Select(string[] guids);
    }
}
