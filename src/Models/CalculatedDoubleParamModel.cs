/*
 * Presents a precomputed length, held in Revit internal units, as a read-only parameter whose
 * value is the document's formatted length string.
 */
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.Core.Models
{
    public class CalculatedDoubleParamModel : IParameterModel
    {
        private double _value;
        private Document _doc;
        public CalculatedDoubleParamModel(Document doc, double value)
        {
            _doc = doc;
            _value = value;
        }

        public IEnumerable<object> Options => new object[] { };
        public bool ReadOnly => true;
        public MyStorageType Type => MyStorageType.Double;

        public object Value
        {
            get => _value.ConvertFromApiToVisibleStringValue(_doc, SpecTypeId.Length);
            // Assignments are ignored because the value is calculated.
            set { }
        }

     
        /// <summary>
        /// Converts the stored number with the Length spec into the document's units, giving a
        /// number rather than text.
        /// </summary>
        public object ValueRaw => _doc.CovertFromAPI(SpecTypeId.Length, _value);
    }
}
