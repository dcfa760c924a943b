using Tallenex.ElementUtils;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.Revit.Core.Models;
using Autodesk.Revit.DB;
using System;
using System.Xml.Serialization;

namespace Tallenex.Revit.Core.ParamHeaders
{
    /// <summary>
    /// Заголовок параметра общего назначния
    /// </summary>
    public class RevitSharedParamHeader : IParamHeader
    {
        /// <summary>
        /// Запуск задач BaseDocument
        /// </summary>
        private readonly IAsyncExecutor _executor;

        /// <summary>
        /// Документ из которого брать данные в Document
        /// </summary>
        private Document _doc;

        /// <summary>
        /// Название параметра
        /// </summary>
        private string _name;

        /// <summary>
        /// Идентификатор внутрения Revit
        /// </summary>
        private Guid _sharedGuid;

        /// <summary>
        /// Класс элемента из которого брать данные
        /// </summary>
        private ParamLocation _location;

        /// <summary>
        /// Уникальный айди в формате 'Название параметра_Класс Элемента'
        /// </summary>
        private string _uniqueId;

        /// <summary>
        /// внутрения группа в которой лежит параметр
        /// </summary>
        private string _group;

        /// <summary>
        /// Явялется ли параметр ReadOnly
        /// </summary>
        private bool _readOnly;

        /// <summary>
        /// Column for a shared parameter found by its GUID on the element that Location selects.
        /// Name and group are used only for display and keys.
        /// </summary>
        public RevitSharedParamHeader(Document doc, IAsyncExecutor executor, ParamLocation location, string group, string paramName, Guid guid, bool readOnly,string units,string storageType)
        {
            _doc = doc;
            _executor = executor;
            _location = location;
            _name = paramName;
            _sharedGuid = guid;
            _group = group;
            // The key is the shared GUID alone, so headers for one shared parameter at different
            // locations compare equal in Equals.
            _uniqueId = guid.ToString();
            _readOnly = readOnly;
            Units = units;
            DataType = storageType;
        }

        /// <summary>
        /// Compares only UniqueId, here the shared GUID string, against any IParamHeader
        /// implementation.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            if (!(obj is IParamHeader header)) return false;
            else return header.UniqueId == _uniqueId;
        }

        /// <summary>
        /// Класс элемента к которому привязан параметр, напрмиер PipeType
        /// </summary>
        public ParamLocation Location => _location;

        /// <summary>
        /// Название параметра, с заменным пробелов на нижние подчерктивания
        /// </summary>
        public string NoSpace_Name => Name.Replace(' ', '_');

        /// <summary>
        /// Название параметра
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Идентификатор внутрения Revit
        /// </summary>
        public Guid SharedGuid => _sharedGuid;

        /// <summary>
        /// Уникальный айди в формате 'Название параметра_Класс Элемента'
        /// </summary>
        public string UniqueId => _uniqueId;

        /// <summary>
        /// Является ли общим параметром
        /// </summary>
        public bool IsShared => true;

        /// <summary>
        /// Явялется ли параметр ReadOnly
        /// </summary>
        public bool IsReadOnly => _readOnly;

        public string Units { get; private set; }
        public string DataType { get; private set; }

        /// <summary>
        /// внутрения группа в которой лежит параметр
        /// </summary>
        public string Group => _group;

        /// <summary>
        /// Генерируемый Ключ основываясь на свйствах 
        /// </summary>
        [XmlIgnore]
        public string GUID => $"RevitSharedParamHeader-{Name}-{Location}-{IsShared}-{SharedGuid}-{DataType}";
        

        /// <summary>
        /// GUID, unlike UniqueId, includes Name, Location and SharedGuid, so it does tell the
        /// locations of one shared parameter apart.
        /// </summary>
        public IParameterModel this[string elementGuid]
        {
            get
            {
                // GetElement's null result is not checked. Calling get_Parameter on it throws
                // NullReferenceException, which the catch turns into an empty value.
                try
                {
                    Element parameterContainer = GetElement(Location, elementGuid);
                    // Lookup is by shared GUID, so renaming the parameter in the model does not
                    // break the column.
                    Parameter parameter = parameterContainer.get_Parameter(_sharedGuid);
                    if (parameter == null) return ConstantParameterModel.Empty;
                    // ElementId storage gets ParamAsIdModel, and other storage types get
                    // RevitParamModel, the same split as in the built-in header.
                    if (parameter.StorageType == StorageType.ElementId) return new ParamAsIdModel(parameter);
                    else return new RevitParamModel(parameter, _executor);
                }
                catch (NullReferenceException)
                {
                    System.Console.WriteLine();
                }
                return ConstantParameterModel.Empty;
            }
        }

        /// <summary>
        /// Same resolution rules as the built-in header. Every path that cannot resolve returns
        /// null.
        /// </summary>
        private Element GetElement(ParamLocation location, string elementGuid)
        {
            switch (location)
            {
                case ParamLocation.element:
                    return _doc.GetElement(elementGuid);
                // An element without a type gives InvalidElementId, and GetElement then returns
                // null.
                case ParamLocation.type:
                    Element element = _doc.GetElement(elementGuid);
                    return _doc.GetElement(element.GetTypeId());
                case ParamLocation.host:
                    return CalculatedParams.GetHost(_doc.GetElement(elementGuid));
                // MEP_flow reads from the host's type, not from the host itself. A missing host
                // leads to null.
                case ParamLocation.MEP_flow:
                    Element host = CalculatedParams.GetHost(_doc.GetElement(elementGuid));
                    if (host != null)
                    {
                        return _doc.GetElement(host.GetTypeId());
                    }
                    break;
                case ParamLocation.assembly:
                    return CalculatedParams.GetAssembly(_doc.GetElement(elementGuid));
                default:
                    break;
            }
            return null;
        }

    }
}
