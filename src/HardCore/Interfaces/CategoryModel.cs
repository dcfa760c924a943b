namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// A model category offered for export, with the guids of its elements.
    /// </summary>
    public class CategoryModel
    {
        public CategoryModel(string name, string builtInName, long internalId)
        {
            Name = name;
            BuiltInName = builtInName;
            InternalId = internalId;
        }

        public string Name { get; }

        public string BuiltInName { get; }

        public long InternalId { get; }

        public string[] ElementGuids { get; set; } = new string[0];

        public int ElementCount => ElementGuids.Length;

        public bool IsChecked { get; set; }
    }
}
