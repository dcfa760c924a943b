using Tallenex.ModelExporter.HardCore.Interfaces;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Models
{
    /// <summary>
    /// Read-only cell for a related element, such as a level or host, shown by its name.
    /// </summary>
    public class ParamAsElementModel : IParameterModel
    {
        private Element _element;

        public ParamAsElementModel(Element element)
        {
            _element = element;
        }

        public IEnumerable<object> Options => new object[] { };

        public bool ReadOnly => true;

        public MyStorageType Type => MyStorageType.String;

        public object Value
        {
            get => _element.Name;
            set { }
        }

        public object ValueRaw => _element.Name;
    }
}
