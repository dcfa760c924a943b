using Autodesk.Revit.DB;

namespace Tallenex.ElementUtils
{
    public static class ParameterUtilsAc
    {
        /// <summary>
        /// The spec of the parameter's value, such as length or area.
        /// </summary>
        public static ForgeTypeId GetParameterTypeForgeId(this Definition definition)
        {
            return definition.GetDataType();
        }
    }
}
