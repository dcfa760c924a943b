// Stand-in for Revit's API: command attributes and the API's own cancel exception.

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual,
        ReadOnly
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Thrown when the user cancels an interactive operation (Esc).</summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException() : base("The user aborted the pick operation.")
        {
        }
    }
}
