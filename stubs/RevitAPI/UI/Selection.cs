// Stand-in for Revit's API: the user's selection and picks (picks come from a queue the caller fills).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Nothing,
        Element
    }

    public class Selection
    {
        private readonly List<ElementId> ids = new List<ElementId>();

        internal Selection()
        {
        }

        /// <summary>Stand-in: the elements the user will pick, in order; empty means the user presses Esc.</summary>
        public Queue<Reference> UserPicks { get; } = new Queue<Reference>();

        public ICollection<ElementId> GetElementIds()
        {
            lock (ids)
                return new List<ElementId>(ids);
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            ArgumentNullException.ThrowIfNull(elementIds);
            lock (ids)
            {
                ids.Clear();
                ids.AddRange(elementIds.Distinct());
            }
        }

        public Reference PickObject(ObjectType objectType)
        {
            lock (UserPicks)
            {
                if (UserPicks.Count == 0)
                    throw new Exceptions.OperationCanceledException();
                return UserPicks.Dequeue();
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType)
        {
            lock (UserPicks)
            {
                if (UserPicks.Count == 0)
                    throw new Exceptions.OperationCanceledException();
                var picks = UserPicks.ToList();
                UserPicks.Clear();
                return picks;
            }
        }
    }
}
