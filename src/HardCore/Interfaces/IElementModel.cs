namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// A table row: the cells of one element, in header order or by header UniqueId.
    /// </summary>
    public interface IElementModel : IReadOnlyList<IParameterModel>
    {
        string Guid { get; }

        IParameterModel this[string parameterGuid] { get; }
    }
}
