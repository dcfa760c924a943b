/*
 * Models Revit elements and their parameters for a table-like exporter. RevitElementModel
 * identifies an element by its unique id string and reads its parameters through shared table
 * headers: each lookup finds a header and asks it for this element's value with header[Guid].
 * SpatialElementParamModel exposes a spatial element's name, number or zone as a fixed read-only
 * string. RevitParamModel wraps one Revit Parameter, giving display text through Value and numbers
 * through ValueRaw. Its setter converts input on the caller's thread and hands the actual write to
 * an IAsyncExecutor, so the change is applied later inside that executor's transaction.
 */
using Tallenex.ElementUtils;
using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.Revit.UnitUtilities;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Tallenex.Revit.Core.Models
{
    /// <summary>
    /// реализация получения как набора параметров элемента, так и конкретного параметра
    /// требует заранее заданные заголовки таблицы
    /// </summary>
    public class RevitElementModel : IElementModel
    {
        private Dictionary<string, IParameterModel> _cache;

        private readonly string _guid;

        private ITableHeaders _headers;

        public string Guid => _guid;

        public long CategroyId { get; private set; }

        public RevitElementModel(string guid, Document doc, ITableHeaders parameters)
        {
            _headers = parameters;
            _guid = guid;
            // The guid must resolve to an element that has a category; otherwise construction
            // throws.
            CategroyId = doc.GetElement(guid).Category.Id.IntOrLong();
            _cache = new Dictionary<string, IParameterModel>(20);
        }

        public override int GetHashCode()
        {
            // Hash and equality both use the guid alone, so two models of the same element built
            // with different headers count as equal.
            return Guid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Compares with any IElementModel by ordinal, case-sensitive guid match.
            if (obj is IElementModel em) return string.Equals(Guid, em.Guid);

            return false;
        }

        public IEnumerator<IParameterModel> GetEnumerator()
        {
            // Enumeration follows the header order and passes this element's guid along, so the
            // items line up with the int indexer below.
            return new ElementParamEnumerator(Guid, _headers.ParamHeaders.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ElementParamEnumerator(Guid, _headers.ParamHeaders.GetEnumerator());
        }

        public IParameterModel this[string parameterGuid]
        {
            get
            {
                // Linear search by header UniqueId, where the first match wins. An unknown id
                // yields ConstantParameterModel.Empty instead of throwing.
                var header = _headers.ParamHeaders.FirstOrDefault(x => x.UniqueId == parameterGuid);

                if (header == null) return ConstantParameterModel.Empty;
                else return header[Guid];
            }
        }

        /// <summary>
        /// The count is the number of headers, not the number of parameters the element actually
        /// has.
        /// </summary>
        public int Count => _headers.ParamHeaders.Length;

        /// <summary>
        /// Index i maps to header i, so an index outside the header array throws.
        /// </summary>
        IParameterModel IReadOnlyList<IParameterModel>.this[int index] => _headers.ParamHeaders[index][_guid];
    }

    public enum SpacialParam
    {
        Name, Number, Zone
    }

    public class SpatialElementParamModel : IParameterModel
    {
        private SpatialElement _element;
        private SpacialParam _param;

        public SpatialElementParamModel(SpatialElement element, SpacialParam param)
        {
            _element = element;
            _param = param;
        }

        public IEnumerable<object> Options => new object[0];

        public MyStorageType Type => MyStorageType.String;

        public object Value
        {
            get
            {
                switch (_param)
                {
                    case SpacialParam.Name:
                        return _element.Name;
                    case SpacialParam.Number:
                        return _element.Number;
                    case SpacialParam.Zone:
                        // Only a mechanical Space has a zone; rooms and other spatial elements
                        // give an empty string.
                        if (_element is Autodesk.Revit.DB.Mechanical.Space space)
                        {
                            return space.Zone.Name;
                        }
                        return string.Empty;

                    default:
                        return string.Empty;
                }
            }
            // Writes are ignored, which matches ReadOnly being true.
            set
            {

            }
        }

        public object ValueRaw => Value;

        public bool ReadOnly => true;
    }

    public class RevitParamModel : IParameterModel
    {
        Parameter _p;
        IAsyncExecutor _exe;

        public RevitParamModel(Parameter p, IAsyncExecutor exe)
        {
            _exe = exe;
            _p = p;
        }

        /// <summary>
        /// The cast relies on MyStorageType numbering matching Revit's StorageType values.
        /// </summary>
        public MyStorageType Type => (MyStorageType)_p.StorageType;

        public object Value
        {
            get
            {
                // A parameter with no value gives ParametersConstants.EmptyValue, whatever its
                // storage type.
                if (!_p.HasValue) return ParametersConstants.EmptyValue;

                switch (Type)
                {
                    case MyStorageType.Double:
                        // Doubles are converted from Revit internal units into the document's
                        // display text.
                        return _p.AsDouble().ConvertFromApiToVisibleStringValue(_p.Element.Document, _p);
                    case MyStorageType.String:
                        return _p.AsString();
                    case MyStorageType.Integer:
                        // Integer and ElementId values both use the text Revit formats for
                        // display.
                        return _p.AsValueString();
                    case MyStorageType.ElementId:
                        return _p.AsValueString();
                }

                return ParametersConstants.EmptyValue;
            }

            set
            {
                // Writes to read-only parameters are dropped silently.
                if (ReadOnly) return;

                try
                {
                    switch (Type)
                    {
                        case MyStorageType.Double:
                            // Conversion runs on the calling thread before anything is queued, so
                            // parse failures land in the catch below. Only the Set call runs later
                            // on the Revit thread.
                            var v = value.ToString().ConvertToApiFromVisibleStringValue(_p.Element.Document, ParameterUtilsAc.GetParameterTypeForgeId(_p.Definition));
                            // The returned task is not awaited, so the setter returns before the
                            // value is written, and a failure inside Set stays in that task.
                            _exe.Run(() => _p.Set(v));
                            break;
                        case MyStorageType.Integer:
                            // Text that does not parse is ignored: "42" queues Set(42), while
                            // "abc" queues nothing.
                            if (int.TryParse(value?.ToString(), out var integer))
                                _exe.Run(() => _p.Set(integer));
                            break;
                        case MyStorageType.String:
                            // A null value is passed on as a null string.
                            _exe.Run(() => _p.Set(value?.ToString()));
                            break;
                        // ElementId parameters cannot be written through this setter.
                        case MyStorageType.ElementId:
                            break;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                    Trace.WriteLine(e.StackTrace);
                }
            }
        }

        public object ValueRaw
        {
            get
            {
                if (!_p.HasValue) return ParametersConstants.EmptyValue;

                switch (Type)
                {
                    case MyStorageType.Double:
                        // Unlike Value, this gives the converted number itself rather than display
                        // text.
                        return _p.AsDouble().ConvertFromInternalUnitsParameter(_p);
                    case MyStorageType.String:
                        return _p.AsString();
                    case MyStorageType.Integer:
                        // Integers come back as plain ints, not as display text.
                        return _p.AsInteger();
                    case MyStorageType.ElementId:
                        return _p.AsValueString();
                }

                return ParametersConstants.EmptyValue;
            }
        }

        public bool ReadOnly => _p.IsReadOnly;

        /// <summary>
        /// Only the element type parameter offers choices: the ids of the element's valid types, as
        /// numbers.
        /// </summary>
        public IEnumerable<object> Options => _p.Id.IntOrLong() == (int)BuiltInParameter.ELEM_TYPE_PARAM
            ? _p.Element.GetValidTypes().Select(x => (object)x.IntOrLong())
            : new object[0];
    }
}
