/*
 * Turns one element guid and the header list into that element's row of cells, asking each header
 * for its cell only as enumeration reaches it.
 */
using System.Collections;
using Tallenex.ModelExporter.HardCore.Interfaces;

namespace Tallenex.ModelExporter.HardCore.Models
{
    /// <summary>
    /// Walks the table headers and yields each header's cell for one element guid.
    /// </summary>
    public class ElementParamEnumerator : IEnumerator<IParameterModel>
    {
        private readonly string _guid;
        private readonly IEnumerator _headers;

        public ElementParamEnumerator(string guid, IEnumerator headers)
        {
            _guid = guid;
            _headers = headers;
        }

        /// <summary>
        /// The headers must be IParamHeader; each read of Current asks the header for the cell
        /// again.
        /// </summary>
        public IParameterModel Current => ((IParamHeader)_headers.Current)[_guid];

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            return _headers.MoveNext();
        }

        public void Reset()
        {
            _headers.Reset();
        }

        public void Dispose()
        {
        }
    }
}
