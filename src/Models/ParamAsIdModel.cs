using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Models
{
    /// <summary>
    /// Read-only view of a parameter that stores an element id: shows the referenced element's
    /// name and keeps the id as the raw value.
    /// </summary>
    public class ParamAsIdModel : IParameterModel
    {
        private Parameter _p;

        public ParamAsIdModel(Parameter parameter)
        {
            _p = parameter;
        }

        public IEnumerable<object> Options => new object[] { };

        public bool ReadOnly => true;

        public MyStorageType Type => MyStorageType.ElementId;

        public object Value
        {
            get => _p.Element.Document.GetElement(_p.AsElementId())?.Name ?? ParametersConstants.EmptyValue;
            set { }
        }

        public object ValueRaw => _p.AsElementId().IntOrLong();
    }
}
