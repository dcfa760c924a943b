namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// One cell: the display value, which may be written, and the raw value.
    /// </summary>
    public interface IParameterModel
    {
        IEnumerable<object> Options { get; }

        bool ReadOnly { get; }

        MyStorageType Type { get; }

        object Value { get; set; }

        object ValueRaw { get; }
    }
}
