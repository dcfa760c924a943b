/*
 * Describes a read-only calculated parameter that is not stored on any element. The indexer looks
 * the element up in the document by its unique id string. It then asks CalculatedParams for a
 * value under this header's name and wraps the result in a parameter model chosen by the value's
 * runtime type. Identity rests on UniqueId, which is built from the name and the calculate
 * location.
 */
using Autodesk.Revit.DB;
using System;
using System.Xml.Serialization;
using Tallenex.Revit.Core.Models;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.ElementUtils;

namespace Tallenex.Revit.Core.ParamHeaders
{
    /// <summary>
    /// Базовый класс расчетных параметров
    /// Расчетные параметры не привязанны к элементам
    /// определяются с помошью IParamHeader[пхх] накладываемым на данные элементов 
    /// </summary>
    public class CalculetedParamHeader : IParamHeader
    {
        private readonly IAsyncExecutor _executor;
        private Document _doc;
        private string _name;
        private ParamLocation _location;
        private string _uniqueId;
        private string _group;

        public CalculetedParamHeader(Document doc, IAsyncExecutor executor, string name)
        {
            _doc = doc;
            _executor = executor;
            _name = name;
            _group = "Calculated";
            _location = ParamLocation.calculate;
            // For the name "Area" this gives "Area_calculate", and Equals compares only this
            // string.
            _uniqueId = string.Format("{0}_{1}", name, _location);
        }

        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            // Any IParamHeader with the same UniqueId counts as equal, whatever its concrete
            // class.
            if (!(obj is IParamHeader header)) return false;
            else return header.UniqueId == _uniqueId;
        }

        public ParamLocation Location => ParamLocation.calculate;
        public string NoSpace_Name => Name.Replace(' ', '_');
        public string Name => _name;
        public string UniqueId => _uniqueId;
        public string Group => _group;
        public bool IsShared => false;
        public bool IsReadOnly => true;
        public string Units => "";
        public string DataType => "string";

        [XmlIgnore]
        public string GUID => $"CalculetedParamHeader-{Name}-{Location}-{IsShared}-{DataType}";

        public IParameterModel this[string elementGuid]
        {
            get
            {
                Element element = _doc.GetElement(elementGuid);
                // The runtime type of the result picks the model. Null gives the shared empty
                // model, and anything not matched below becomes a constant holding its ToString
                // text.
                var obj = CalculatedParams.GetCalculatedParameter(element, Name, true);
                if (obj == null) return ConstantParameterModel.Empty;
                else if (obj is Parameter par)
                {
                    // Parameters stored as ElementId go to ParamAsIdModel; other storage types get
                    // RevitParamModel with the executor.
                    if (par.StorageType == StorageType.ElementId) return new ParamAsIdModel(par);
                    else return new RevitParamModel(par,_executor);
                }
                else if (obj is Element related)
                {
                    return new ParamAsElementModel(related);
                }
                else if (obj is double value)
                {
                    // Uses the document of the element that was looked up.
                    return new CalculatedDoubleParamModel(element.Document, value);
                }
                else return new ConstantParameterModel(obj.ToString());
            }
        }
    }
}
