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
    /// Column for a parameter found by name on the element that Location selects: the element
    /// itself, its type, its host, the host's type or its assembly.
    /// </summary>
    public class RevitBuiltInParamHeader : IParamHeader
    {
        /// <summary>
        /// Айди BuildIn параметра
        /// </summary>
        public readonly BuiltInParameter Id = BuiltInParameter.INVALID;

        /// <summary>
        /// Запуск задач BaseDocument
        /// </summary>
        private readonly IAsyncExecutor _executor;

        /// <summary>
        /// Документ из которого брать данные в Document
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// Название параметра
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Класс элемента из которого брать данные
        /// </summary>
        private readonly ParamLocation _location;

        /// <summary>
        /// Уникальный айди в формате 'Название параметра_Класс Элемента'
        /// </summary>
        private readonly string _uniqueId;

        /// <summary>
        /// внутрения группа в которой лежит параметр
        /// </summary>
        private readonly string _group;

        /// <summary>
        /// Является ли параметр которо не меняется
        /// </summary>
        private bool _readOnly;


        /// <summary>
        /// Hashes the same UniqueId that Equals compares, so equal headers land in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return _uniqueId.GetHashCode();
        }

        /// <summary>
        /// Compares only UniqueId, against any IParamHeader implementation, so headers of different
        /// classes can compare equal.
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
        /// Уникальный айди в формате 'Название параметра_Класс Элемента'
        /// </summary>
        public string UniqueId => _uniqueId;

        /// <summary>
        /// Является ли общим параметром
        /// </summary>
        public bool IsShared => false;

        /// <summary>
        /// внутрения группа в которой лежит параметр
        /// </summary>
        public string Group => _group;

        /// <summary>
        /// Явялется ли параметр ReadOnly
        /// </summary>
        public bool IsReadOnly => _readOnly;

        public string Units { get; private set; }
        public string DataType { get; private set; }

        public IParameterModel this[string elementGuid]
        {
            get
            {
                Element parameterContainer = GetElement(Location, elementGuid);
                // A container that cannot be resolved, for example no host or no assembly, gives
                // an empty cell instead of failing the row.
                if (parameterContainer == null)
                {
                    return ConstantParameterModel.Empty;
                }

                // Lookup is by display name. Id only feeds GUID and plays no part in finding the
                // value.
                Parameter parameter = parameterContainer.LookupParameter(Name);
                if (parameter == null)
                {
                    return ConstantParameterModel.Empty;
                }
                // ElementId storage gets its own model. All other storage types go through
                // RevitParamModel with the executor.
                if (parameter.StorageType == StorageType.ElementId) return new ParamAsIdModel(parameter);
                else return new RevitParamModel(parameter, _executor);
            }
        }

        /// <summary>
        /// Генерируемый Ключ основываясь на свйствах 
        /// </summary>
        [XmlIgnore]
        public string GUID => $"RevitBuiltInParamHeader-{(Id != BuiltInParameter.INVALID ? Id.ToString() : Name)}-{Location}-{IsShared}-{DataType}";

        /// <summary>
        /// GUID uses the built-in enum name when Id is set and falls back to Name when Id is
        /// INVALID. For Id INVALID, Name "Length", Location type and DataType "Double" it gives
        /// "RevitBuiltInParamHeader-Length-type-False-Double".
        /// </summary>
        public RevitBuiltInParamHeader(Document doc, IAsyncExecutor executor, ParamLocation location, string group, string name, BuiltInParameter id, bool readOnly, string units, string storageType)
        {
            Id = id;
            _doc = doc;
            _executor = executor;
            _location = location;
            _name = name;
            _group = group;
            // Key is Name plus location, for example "Length_type". The same name at two locations
            // gives two distinct columns.
            _uniqueId = string.Format("{0}_{1}", Name, _location);
            _readOnly = readOnly;
            DataType = storageType;
            Units = units;
        }

        /// <summary>
        /// Получение элемента выбранного класса локаци которре указывает на тот элемент который хрнит параметр.
        /// </summary>
        /// <param name="elementGuid"> Иентификатор элемента с которым положено работать. основной класс </param>
        /// <returns></returns>
        private Element GetElement(ParamLocation location, string elementGuid)
        {
            // Maps the exported element to the element that holds the value. Every path that
            // cannot resolve returns null.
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
                // MEP_flow reads from the host's type, not from the host itself. With no host
                // there is nothing to read, and the method falls through to null.
                case ParamLocation.MEP_flow:
                    Element host = CalculatedParams.GetHost(_doc.GetElement(elementGuid));
                    if (host != null)
                    {
                        return _doc.GetElement(host.GetTypeId());
                    }
                    break;
                case ParamLocation.assembly:
                    return CalculatedParams.GetAssembly(_doc.GetElement(elementGuid));
                // Locations not listed here, calculate among them, return null, which the indexer
                // turns into an empty value.
                default:
                    break;
            }
            return null;
        }
    }
}
