using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.ModelExporter.HardCore.Interfaces;

namespace Tallenex.ModelExporter.HardCore.Models
{
    /// <summary>
    /// Read-only cell holding a fixed text. Empty is the cell shown where there is no value.
    /// </summary>
    public class ConstantParameterModel : IParameterModel
    {
        public static readonly ConstantParameterModel Empty = new ConstantParameterModel(ParametersConstants.EmptyValue);

        private readonly string _value;

        public ConstantParameterModel(string value)
        {
            _value = value;
        }

        public IEnumerable<object> Options => new object[0];

        public bool ReadOnly => true;

        public MyStorageType Type => MyStorageType.String;

        public object Value
        {
            get => _value;
            set { }
        }

        public object ValueRaw => _value;
    }
}
