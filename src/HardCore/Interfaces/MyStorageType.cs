namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// How a parameter stores its value; order and values follow the host's storage types.
    /// </summary>
    public enum MyStorageType
    {
        None, Integer, Double, String, ElementId
    }
}
