// Stand-in for Revit's API: the enums of Autodesk.Revit.DB that the library uses.

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        /// <summary>
        /// These numbers differ from Revit's, where OST_Walls is -2000011, so category ids made
        /// here do not match ids from Revit.
        /// </summary>
        OST_Walls = -2000001,
        OST_Doors = -2000002,
        OST_Windows = -2000003,
        OST_Floors = -2000004,
        OST_Roofs = -2000005,
        OST_Columns = -2000006,
        OST_StructuralColumns = -2000007,
        OST_StructuralFraming = -2000008,
        OST_StructuralFoundation = -2000009,
        OST_StructConnections = -2000010,
        OST_StructuralTruss = -2000011,
        OST_Assemblies = -2000012,
        OST_Parts = -2000013,
        OST_GenericModel = -2000014,
        OST_Furniture = -2000015,
        OST_Rooms = -2000016,
        OST_MEPSpaces = -2000017,
        OST_HVAC_Zones = -2000018,
        OST_PipeCurves = -2000019,
        OST_DuctCurves = -2000020,
        OST_Levels = -2000021,
        OST_Sheets = -2000022,
        OST_Views = -2000023,
        OST_ProjectInformation = -2000024
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ELEM_TYPE_PARAM = -1000001,
        ELEM_FAMILY_PARAM = -1000002,
        ELEM_CATEGORY_PARAM = -1000003,
        ALL_MODEL_TYPE_NAME = -1000004,
        ALL_MODEL_MARK = -1000005,
        ALL_MODEL_INSTANCE_COMMENTS = -1000006,
        FAMILY_LEVEL_PARAM = -1000007,
        CURVE_ELEM_LENGTH = -1000008,
        HOST_AREA_COMPUTED = -1000009,
        HOST_VOLUME_COMPUTED = -1000010,
        DOOR_WIDTH = -1000011,
        DOOR_HEIGHT = -1000012,
        ROOF_SLOPE = -1000013,
    }

    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4
    }

    public enum CategoryType
    {
        Model,
        Annotation,
        Internal
    }

    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed,
        Pending,
        Error
    }

    public enum TemporaryViewMode
    {
        TemporaryHideIsolate
    }

    public enum PrintRange
    {
        Current,
        Select,
        Visible
    }
}
