using Autodesk.Revit.DB;

namespace Tallenex.ElementUtils
{
    /// <summary>
    /// Values an element does not store as a parameter but that follow from the model.
    /// </summary>
    public static class CalculatedParams
    {
        /// <summary>
        /// The host of a family instance; any other element has none.
        /// </summary>
        public static Element GetHost(Element element)
        {
            return (element as FamilyInstance)?.Host;
        }

        public static Element GetAssembly(Element element)
        {
            return element.Document.GetElement(element.AssemblyInstanceId);
        }

        /// <summary>
        /// With searchParameters the instance or type parameter of that name comes first. Then the
        /// computed values: the category name, the level, host or assembly element, or the level's
        /// elevation in internal units. Any other name gives null.
        /// </summary>
        public static object GetCalculatedParameter(this Element element, string name, bool searchParameters)
        {
            if (searchParameters)
            {
                var parameter = element.GetParameter_InstanceOrType(name);
                if (parameter != null) return parameter;
            }
            switch (name)
            {
                case "Category":
                    return element.Category?.Name;
                case "Level":
                    return element.Document.GetElement(element.LevelId);
                case "Host":
                    return GetHost(element);
                case "Assembly":
                    return GetAssembly(element);
                case "Elevation":
                    return (element.Document.GetElement(element.LevelId) as Level)?.Elevation;
                default:
                    return null;
            }
        }
    }
}
