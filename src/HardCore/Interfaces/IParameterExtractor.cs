namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Gives the table headers for a set of elements.
    /// </summary>
    public interface IParameterExtractor
    {
        Dictionary<string, IParamHeader> AllParamHeaders { get; }

        Task<IParamHeader[]> AsyncParameterHeaders(string[] guids);

        IParamHeader[] ParameterHeaders(string[] guids);
    }
}
