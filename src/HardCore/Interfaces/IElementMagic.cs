namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Hides, shows and isolates elements in the active view.
    /// </summary>
    public interface IElementMagic
    {
        void UnhideElement(string guid);

        Task ShowElements(string[] guidList);

        Task HideElements(string[] guidList);

        Task IsolateElements(string[] guids);

        Task HideElement(string guid);

        Task HideElementsTemporarel(string[] guids);

        Task<Dictionary<string, bool>> GetElementVisibility(string[] guids);

        Task ResetTempView();
    }
}
