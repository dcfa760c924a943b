using Autodesk.Revit.DB;

namespace Tallenex.ElementUtils
{
    public static class AssemblyUtils
    {
        /// <summary>
        /// Adds the assembly's members to the list, with nested assemblies replaced by their own
        /// members.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(AssemblyInstance assembly, ref List<Element> elements)
        {
            foreach (var id in assembly.GetMemberIds())
            {
                var member = assembly.Document.GetElement(id);
                if (member is AssemblyInstance nested)
                    GetAllLowestLevelSubcomonents(nested, ref elements);
                else
                    elements.Add(member);
            }
        }
    }
}
