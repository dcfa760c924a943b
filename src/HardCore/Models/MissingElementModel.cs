using Tallenex.ModelExporter.HardCore.Interfaces;

namespace Tallenex.ModelExporter.HardCore.Models
{
    /// <summary>
    /// Placeholder row for a guid that resolves to no element: it has no cells, and any cell asked
    /// for is empty.
    /// </summary>
    public class MissingElementModel : IElementModel
    {
        public string Guid => string.Empty;

        public int Count => 0;

        public IParameterModel this[string parameterGuid] => ConstantParameterModel.Empty;

        public IParameterModel this[int index] => ConstantParameterModel.Empty;

        public IEnumerator<IParameterModel> GetEnumerator()
        {
            return Enumerable.Empty<IParameterModel>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
