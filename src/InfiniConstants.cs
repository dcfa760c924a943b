/*
 * Holds the fixed list of built-in categories offered for export, covering architecture,
 * structure, assemblies, parts, rooms, spaces, pipes and ducts.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core
{
    public static class InfiniConstants
    {
        /// <summary>
        /// Model categories offered for export.
        /// </summary>
        public static readonly BuiltInCategory[] BimNavigatorHardCodedCategories =
        {
            BuiltInCategory.OST_Walls,
            BuiltInCategory.OST_Doors,
            BuiltInCategory.OST_Windows,
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Roofs,
            BuiltInCategory.OST_Columns,
            BuiltInCategory.OST_StructuralColumns,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_StructuralFoundation,
            BuiltInCategory.OST_StructConnections,
            BuiltInCategory.OST_StructuralTruss,
            BuiltInCategory.OST_Assemblies,
            BuiltInCategory.OST_Parts,
            BuiltInCategory.OST_GenericModel,
            BuiltInCategory.OST_Furniture,
            BuiltInCategory.OST_Rooms,
            BuiltInCategory.OST_MEPSpaces,
            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_DuctCurves
        };
    }
}
