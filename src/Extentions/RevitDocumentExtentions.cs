using Tallenex.ModelExporter.HardCore.Auth.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tallenex.Revit.Core.Extentions
{
    public static class RevitDocumentExtentions
    {
        public static string ProjectIdFieldName = "InfiniProjectId";
        public static string ProjectEndpointFieldName = "InfiniProjectEndpoint";
        public static string ProjectSchemaName = "InfiniProjectInfo";

        /// <summary>
        /// This GUID identifies the stored schema. Field names, types and access levels must stay
        /// as they are for data already saved under it.
        /// </summary>
        public static Guid InfiniSchemaGuid = Guid.Parse("912f45ac-1efd-4d15-9131-1327d456cd77");

        /// <summary>
        /// Returns null instead of throwing when the entity or its fields cannot be read.
        /// </summary>
        public static ProjectData GetInfiniProjectId(this Document doc)
        {
            try
            {
                var projectData = new ProjectData();
                projectData.ProjectIdentifier = doc.ProjectInformation.GetEntity(GetInifiniProjectIdSchema()).Get<string>(ProjectIdFieldName);
                projectData.Endpoint = doc.ProjectInformation.GetEntity(GetInifiniProjectIdSchema()).Get<string>(ProjectEndpointFieldName);

                return projectData;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Modifying project information needs an open transaction. This replaces any entity
        /// already stored for the schema.
        /// </summary>
        public static void SetInfiniProjectId(this Document doc, ProjectData projectId)
        {
            var entity = new Entity(GetInifiniProjectIdSchema());
            entity.Set(ProjectIdFieldName, projectId.ProjectIdentifier);
            entity.Set(ProjectEndpointFieldName, projectId.Endpoint);
            doc.ProjectInformation.SetEntity(entity);
        }

        public static void UnsyncInfiniProject(this Document doc)
        {
            var entity = GetInifiniProjectIdSchema();
            // Also needs an open transaction. It throws when nothing was removed.
            if (!doc.ProjectInformation.DeleteEntity(entity))
                throw new InvalidOperationException("Project link could not be removed.");
        }

        /// <summary>
        /// The schema is built once per session from this GUID and definition; later calls get the
        /// registered one, so reads and writes always use an identical layout.
        /// </summary>
        public static Schema GetInifiniProjectIdSchema()
        {
            var schema = Schema.Lookup(InfiniSchemaGuid);
            if (schema != null) return schema;
            SchemaBuilder schemaBuilder = new SchemaBuilder(InfiniSchemaGuid);
            // Set Documentation for the schema. 
            schemaBuilder.SetDocumentation("String that identifies specific InfiniBim cloud project related to this model");
            // Set Read-access level for the schema (which is how the data is retrieved).
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Set Write-access level for the schema (which is how the data is stored).
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            // Create two string fields in the schema. 
            schemaBuilder.AddSimpleField(ProjectIdFieldName, typeof(string));
            schemaBuilder.AddSimpleField(ProjectEndpointFieldName, typeof(string));

            schemaBuilder.SetSchemaName(ProjectSchemaName);

            return schemaBuilder.Finish();
        }

        /// <summary>
        /// Все элементы модельных категорий в проекте
        /// </summary>
        /// <param name="doc">document</param>
        /// <returns>IList of Element of model categories</returns>
        public static IList<Element> GetAllModelElements(this Document doc)
        {
            FilteredElementCollector fec = new FilteredElementCollector(doc);

            // No instance or type filter is applied, so element types in model categories are
            // returned along with instances.
            var categories = doc.Settings.Categories.OfType<Category>()
                .Where(x => x.CategoryType == CategoryType.Model).ToList();
            var categoryIds = categories.Select(x => x.Id).ToArray();
            ElementMulticategoryFilter filters = new ElementMulticategoryFilter(categoryIds);
            return fec.WherePasses(filters).ToElements();
        }

        /// <summary>
        /// Параметры экземпляра, а затем параметры его типа
        /// </summary>
        /// <param name="element">элемент</param>
        /// <returns>параметры экземпляра и типа</returns>
        public static IEnumerable<Parameter> GetInstanceAndTypeParameters(this Element element)
        {
            // Instance parameters come first, then type parameters. An element with no type yields
            // only its own. Names may repeat across the two sets.
            ElementId elementTypeId = element.GetTypeId();

            foreach (Parameter parameter in element.Parameters)
            {
                yield return parameter;
            }

            if (element.Document.GetElement(elementTypeId) is ElementType elementType)
            {
                foreach (Parameter parameter in elementType.Parameters)
                {
                    yield return parameter;
                }
            }
        }

        /// <summary>
        /// Получить все Листы предоставленного документа revit
        /// </summary>
        /// <param name="document">режитовский документ</param>
        /// <returns>Коллекция lista revit</returns>
        public static IEnumerable<ViewSheet> GetAllSheets(this Document document)
        {
            try
            {
                var sheets = new FilteredElementCollector(document);
                // OfClass narrows the collector in place. The result is lazy, so the collector
                // runs when the caller enumerates.
                sheets.OfClass(typeof(ViewSheet));
                return sheets.OfType<ViewSheet>();
            }
            catch (Exception)
            {
                return new ViewSheet[0];
            }
        }

        /// <summary>
        /// Создать валидное имя листа
        /// </summary>
        /// <param name="sheet">лист для которого нужно создать новое имя</param>
        /// <returns>Валидное имя для экспорта</returns>
        public static string ValidName(this ViewSheet sheet)
        {
            // Order matters: "./" becomes a space before dots and slashes are stripped, e.g.
            // "A./B.1/2" -> "A B.1/2" -> "A B1/2" -> "A B12".
            return sheet.Name.Replace("./", " ").Replace(".", "").Replace("/", "");
        }

        /// <summary>
        /// Экспортирует указанное представление в pdf
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="view">вид</param>
        /// <param name="fileName">путь для экспорта(полный вместе с именем)</param>
        public static void ExportViewToPdfFile(this Document document, View view, string fileName)
        {
            // An existing file is deleted first, so the file at fileName comes only from this
            // export.
            if (File.Exists(fileName))
                File.Delete(fileName);

            // A view has been chosen, proceed with printing it
            PrintManager printManager = document.PrintManager;

            // Select the Foxit PDF printer as the active printer
            printManager.SelectNewPrintDriver("Foxit Reader PDF Printer");

            // Use the path and name requested by the user
            printManager.PrintToFile = true;
            printManager.PrintToFileName = fileName;
            // Current range prints only the view passed to SubmitPrint.
            printManager.PrintRange = PrintRange.Current;
            printManager.SubmitPrint(view);
        }

        /// <summary>
        /// Экспортирует переданную группу представлений в DWF
        /// </summary>
        /// <param name="document">документ из которого экспортировать</param>
        /// <param name="views">группа представлений</param>
        /// <param name="fileName">путь для экспорта(полный вместе с именем)</param>
        public static void ExportViewToDwfFile(this Document document, ViewSet views, string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);

            // Export takes the folder and the file name separately, so the full path is split
            // here.
            var fi = new FileInfo(fileName);

            DWFExportOptions opt = new DWFExportOptions()
            {
                CropBoxVisible = true,
                ExportingAreas = true
            };

            document.Export(fi.DirectoryName, fi.Name, views, opt);
        }

        /// <summary>
        /// Получить ElementId по списку guid
        /// </summary>
        /// <param name="doc">документ</param>
        /// <param name="guids">IEnumerable guid</param>
        /// <returns>ElementId найденных элементов</returns>
        public static ICollection<ElementId> GetElementIds(this Document doc, IEnumerable<string> guids)
        {
            // Unique ids that resolve to no element are skipped, so the result can be shorter than
            // the input and positions do not correspond.
            return guids.Select(x => doc.GetElement(x)).Where(x => x != null).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Convert elementids to elements
        /// </summary>
        /// <param name="elementIds">element ids</param>
        /// <param name="doc">document</param>
        /// <returns>elements</returns>
        public static ICollection<Element> ToElements(this ElementId[] elementIds, Document doc)
        {
            // Positions are kept. An id with no element leaves null at that index.
            var elements = new Element[elementIds.Length];
            for (var i = 0; i < elementIds.Length; i++)
            {
                elements[i] = doc.GetElement(elementIds[i]);
            }
            return elements;
        }
    }
}
