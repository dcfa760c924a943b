/*
 * Progress event payload; it carries no data.
 */
namespace Tallenex.ModelExporter.HardCore.UserInterface
{
    public class ProgressEventArgs : EventArgs
    {
    }
}
