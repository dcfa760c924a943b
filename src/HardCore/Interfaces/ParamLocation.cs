namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// The element a column reads its value from, seen from the exported element. MEP_flow is the
    /// host's type.
    /// </summary>
    public enum ParamLocation
    {
        element, type, host, MEP_flow, assembly, calculate
    }
}
