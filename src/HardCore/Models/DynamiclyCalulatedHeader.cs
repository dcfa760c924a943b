/*
 * A column whose cells come from a function of the element guid, with fixed read-only metadata.
 * Each index call runs the function again, so nothing is cached between reads.
 */
using Tallenex.ModelExporter.HardCore.Interfaces;

namespace Tallenex.ModelExporter.HardCore.Models
{
    /// <summary>
    /// Read-only column whose cell is computed from the element guid by the given function.
    /// </summary>
    public class DynamiclyCalulatedHeader : IParamHeader
    {
        private readonly Func<string, IParameterModel> _calculate;

        public DynamiclyCalulatedHeader(string name, ParamLocation location, string group, Func<string, IParameterModel> calculate)
        {
            Name = name;
            Location = location;
            Group = group;
            _calculate = calculate;
            // Same key form as the built-in header: 'Name_Location'.
            UniqueId = string.Format("{0}_{1}", name, location);
        }

        public ParamLocation Location { get; }
        /// <summary>
        /// Spaces become underscores: Fire Rating gives Fire_Rating.
        /// </summary>
        public string NoSpace_Name => Name.Replace(' ', '_');
        public string Name { get; }
        public string UniqueId { get; }
        public string Group { get; }
        public bool IsShared => false;
        public bool IsReadOnly => true;
        public string Units => "";
        public string DataType => "string";
        /// <summary>
        /// Built from name and location, so two headers with the same name and location share a
        /// GUID; Host at calculate gives DynamiclyCalulatedHeader-Host-calculate-False-string.
        /// </summary>
        public string GUID => $"DynamiclyCalulatedHeader-{Name}-{Location}-{IsShared}-{DataType}";

        public IParameterModel this[string elementGuid] => _calculate(elementGuid);
    }
}
