/*
 * The columns a caller's table shows.
 */
namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface ITableHeaders
    {
        IParamHeader[] ParamHeaders { get; }
    }
}
