namespace Tallenex.ModelExporter.HardCore.Constants
{
    public static class ParametersConstants
    {
        /// <summary>
        /// Marker for a value that is not there, so a cell is never blank.
        /// </summary>
        public const string EmptyValue = "-";

        /// <summary>
        /// Parameter name in the model -> name in the export.
        /// </summary>
        public static readonly Dictionary<string, string> All = new Dictionary<string, string>
        {
            { "Category", "Category" },
            { "Level", "Level" },
            { "Host", "Host" },
            { "Assembly", "Assembly" },
            { "Elevation", "Elevation" },
            { "Type", "Type" }
        };

        /// <summary>
        /// Shared wood-framing parameter name -> name in the export.
        /// </summary>
        public static readonly Dictionary<string, string> WoodFaraming = new Dictionary<string, string>
        {
            { "Wood Species", "WoodSpecies" },
            { "Wood Grade", "WoodGrade" },
            { "Moisture Content", "MoistureContent" }
        };
    }
}
