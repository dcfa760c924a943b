namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// A table column: describes a parameter and gives its cell for an element guid.
    /// </summary>
    public interface IParamHeader
    {
        ParamLocation Location { get; }

        string NoSpace_Name { get; }

        string Name { get; }

        string UniqueId { get; }

        string Group { get; }

        bool IsShared { get; }

        bool IsReadOnly { get; }

        string Units { get; }

        string DataType { get; }

        string GUID { get; }

        IParameterModel this[string elementGuid] { get; }
    }
}
