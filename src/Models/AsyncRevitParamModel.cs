/*
 * Wraps a Revit parameter so that reads and writes run through an IAsyncExecutor rather than
 * directly on the caller. The Value getter returns a task that formats the parameter as text,
 * while the setter unwraps the incoming task and dispatches a typed Set call. Type, ReadOnly and
 * Options read the parameter directly, and Options yields choices only for an element's type
 * parameter.
 */
using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Tallenex.Revit.Core.Models
{
    [Obsolete("The two way binding with Task<object> is tricky stuff. It would be safer for Revit.DB access, but i'm not sure how to implement it correctly")]
    public class AsyncRevitParamModel : IAsyncParameterModel
    {
        private Parameter _p;
        private IAsyncExecutor _exe;

        public AsyncRevitParamModel(Parameter p, IAsyncExecutor exe)
        {
            _exe = exe;
            _p = p;
        }

        /// <summary>
        /// Casts Revit's storage type straight across, so it relies on both enums sharing the same
        /// numeric values.
        /// </summary>
        public MyStorageType Type => (MyStorageType)_p.StorageType;

        public Task<object> Value
        {
            // Numeric and id storage come back as Revit's formatted display string, not the raw
            // number; a parameter without a value yields the shared empty marker.
            get => _exe.Run<object>(() =>
            {
                if (!_p.HasValue) return ParametersConstants.EmptyValue;
                switch (Type)
                {
                    case MyStorageType.Double:
                        return _p.AsValueString();
                    case MyStorageType.String:
                        return _p.AsString();
                    case MyStorageType.Integer:
                        return _p.AsValueString();
                    case MyStorageType.ElementId:
                        return _p.AsValueString();
                }
                return ParametersConstants.EmptyValue;

            });
            set
            {
                // Writes to read-only parameters are dropped without error.
                if (ReadOnly) return;
                switch (Type)
                {
                    case MyStorageType.Double:
                        // value.Result is read inside the executor delegate, and the boxed object
                        // must be exactly the matching type, or the unboxing cast throws.
                        _exe.Run(() => _p.Set((double)value.Result));
                        break;
                    case MyStorageType.Integer:
                        _exe.Run(() => _p.Set((int)value.Result));
                        break;
                    case MyStorageType.String:
                        _exe.Run(() => _p.Set((string)value.Result));
                        break;
                    case MyStorageType.ElementId:
                        _exe.Run(() => _p.Set((ElementId)value.Result));
                        break;
                    default:
                        break;
                }
            }
        }

        public bool ReadOnly => _p.IsReadOnly;

        public IEnumerable<object> Options
        {
            get
            {
                // Only the element's type parameter offers choices: the ids of the types the
                // element may switch to, as numbers from IntOrLong.
                if (_p.Id.IntOrLong() == (int)BuiltInParameter.ELEM_TYPE_PARAM)
                    return _p.Element.GetValidTypes().Select(x => (object)x.IntOrLong());
                return new object[] { };
            }
        }


    }
}
