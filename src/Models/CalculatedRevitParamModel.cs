/*
 * Exposes a Revit parameter read-only in two forms: Value gives the display text Revit shows,
 * while ValueRaw gives a typed value for calculation. Both switch on the storage type cast from
 * Revit's enum, and assignments are discarded.
 */
using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.UnitUtilities;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.Core.Models
{
    public class CalculatedRevitParamModel : IParameterModel
    {
        private Parameter _p;
        private string _value;
        public CalculatedRevitParamModel(Parameter parameter)
        {
            _p = parameter;
        }

        public IEnumerable<object> Options => new object[] { };

        public MyStorageType Type => (MyStorageType)_p.StorageType;

        public object Value
        {
            get
            {
                // No value gives an empty string here, whereas ValueRaw returns the shared empty
                // marker.
                if (!_p.HasValue) return string.Empty;
                switch (Type)
                {
                    case MyStorageType.Double:
                        // Doubles, integers and element ids all come back as Revit formats them
                        // through AsValueString.
                        return _p.AsValueString();
                    case MyStorageType.String:
                        return _p.AsString();
                    case MyStorageType.Integer:
                        return _p.AsValueString();
                    case MyStorageType.ElementId:
                        return _p.AsValueString();
                }
                return string.Empty;
            }
            set { }
        }

        public object ValueRaw
        {
            get
            {
                if (!_p.HasValue) return ParametersConstants.EmptyValue;
                switch (Type)
                {
                    case MyStorageType.Double:
                        // Doubles are converted out of Revit internal units, using the parameter
                        // itself to pick the unit.
                        return _p.AsDouble().ConvertFromInternalUnitsParameter(_p);
                    case MyStorageType.String:
                        return _p.AsString();
                    case MyStorageType.Integer:
                        return _p.AsInteger();
                    case MyStorageType.ElementId:
                        // Element ids have no raw numeric form here and fall back to the display
                        // string.
                        return _p.AsValueString();
                }
                return ParametersConstants.EmptyValue;
            }

        }

        public bool ReadOnly => true;
    }
}
