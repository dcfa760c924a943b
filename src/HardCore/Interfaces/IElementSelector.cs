/*
 * Reads and changes the host's element selection by guid, including picking elements and a flag
 * that suspends selection.
 */
namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface IElementSelector
    {
        bool SelectionSuspended { get; set; }

        void ClearSelection();

        Task<string[]> GetSelectedAsync();

        string[] GetSelected();

        void SelectOneMore(string guid);

        void SelectMany(IEnumerable<string> guids);

        void SelectOne(string guid);

        void UnselectElement(string guid);

        Task<string[]> PickElements();
    }
}
