/*
 * Checks the services around the executors and the document helpers: the Idling-based executor and
 * how RevitElementMagic shuts it down, the project link stored on the document, model-element
 * queries and id lookups, and sheet export to PDF and DWF files. The project link is set and
 * removed inside Exe.Run, where the executor tests show the document is modifiable.
 */
using Autodesk.Revit.DB;
using Tallenex.ModelExporter.HardCore.Auth.Data;
using Tallenex.Revit.Core.Executors.Executors;
using Tallenex.Revit.Core.Extentions;
using Tallenex.Revit.Core.Services;
using Xunit;

namespace Tallenex.Revit.Core.Tests
{
    public class ServicesInfraTests
    {
        [Fact]
        public async Task Idling_executor_runs_work_on_the_api_thread_in_a_transaction_until_disposed()
        {
            using var model = new TestModel();
            var idling = new RevitIdlingAsyncEventExecutor(model.App);
            var apiThread = 0;
            // Idling is raised on the API thread, so this handler records that thread's id for
            // comparison.
            model.App.Idling += (s, e) => apiThread = Environment.CurrentManagedThreadId;

            var (thread, modifiable) = await idling.Run(() => (Environment.CurrentManagedThreadId, model.Doc.IsModifiable));
            // The await resumes on the API thread inside the drain: leave it before disposing.
            await Task.Delay(50);
            // Disposing RevitElementMagic is expected to stop the idling executor it was given.
            new RevitElementMagic(model.App.ActiveUIDocument, idling).Dispose();
            // Queued after the stop, so it must still be unfinished 200 ms later.
            var late = idling.Run(() => 1);
            await Task.Delay(200);

            Assert.Equal(apiThread, thread);
            Assert.True(modifiable);
            Assert.False(late.IsCompleted);
        }

        [Fact]
        public async Task Project_link_is_stored_read_and_removed_and_reads_null_when_absent()
        {
            using var model = new TestModel();
            // Before anything is stored, the link reads as null instead of throwing.
            Assert.Null(model.Doc.GetInfiniProjectId());

            await model.Exe.Run(() => model.Doc.SetInfiniProjectId(new ProjectData { ProjectIdentifier = "p1", Endpoint = "https://cloud" }));
            var link = model.Doc.GetInfiniProjectId();
            await model.Exe.Run(() => model.Doc.UnsyncInfiniProject());

            Assert.Equal(("p1", "https://cloud"), (link.ProjectIdentifier, link.Endpoint));
            Assert.Null(model.Doc.GetInfiniProjectId());
            // Removing the link again when nothing is stored is expected to throw, and the
            // exception arrives through the executor's task.
            await Assert.ThrowsAsync<InvalidOperationException>(() => model.Exe.Run(() => model.Doc.UnsyncInfiniProject()));
        }

        [Fact]
        public void Model_queries_find_model_elements_parameters_and_ids()
        {
            using var model = new TestModel();

            var elements = model.Doc.GetAllModelElements();

            // Element types and the space count as model elements.
            Assert.All(new Element[] { model.Wall, model.WallType, model.Door, model.BeamType, model.Space }, e => Assert.Contains(e, elements));
            // Views, sheets, levels and the project information do not count as model elements.
            Assert.All(new Element[] { model.Sheet, model.View, model.Level, model.Doc.ProjectInformation }, e => Assert.DoesNotContain(e, elements));
            // Instance parameters come first, in their stored order, followed by the type's
            // parameters, here the wall type's single Width.
            Assert.Equal(model.Wall.Parameters.Cast<Parameter>().Append(model.WallType.LookupParameter("Width")), model.Wall.GetInstanceAndTypeParameters());
            // Unknown GUIDs are dropped, so three GUIDs give back two ids.
            Assert.Equal(new[] { model.Door.Id, model.Wall.Id }, model.Doc.GetElementIds(new[] { model.Door.UniqueId, "unknown", model.Wall.UniqueId }));
            // Unlike GetElementIds, an id the model does not hold keeps its place, as null.
            Assert.Equal(new[] { model.Wall, null, model.Door }, new[] { model.Wall.Id, new ElementId(999999), model.Door.Id }.ToElements(model.Doc));
        }

        [Fact]
        public void Sheets_are_listed_named_and_exported_replacing_old_files()
        {
            using var model = new TestModel();
            // A new directory for each run keeps files from different runs apart; the finally
            // block deletes it.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var pdf = Path.Combine(dir, "a.pdf");
            var dwf = Path.Combine(dir, "a.dwf");
            var views = new ViewSet();
            views.Insert(model.Sheet);
            try
            {
                Assert.Equal(new[] { model.Sheet }, model.Doc.GetAllSheets());
                // Puts stale files in place before the export; the regex below requires that they
                // were replaced.
                File.WriteAllText(pdf, "stale");
                File.WriteAllText(dwf, "stale");

                model.Doc.ExportViewToPdfFile(model.Sheet, pdf);
                model.Doc.ExportViewToDwfFile(views, dwf);

                // This extra sheet is created only after GetAllSheets has been checked against the
                // model's single sheet.
                Assert.Equal("A B12", new ViewSheet(model.Doc, "A./B.1/2").ValidName());
                // Newlines become spaces so the pattern can match across lines, and the lookahead
                // rejects content that starts with the stale text.
                Assert.All(new[] { pdf, dwf }, f => Assert.Matches("^(?!stale).*View: A101 - Plan", File.ReadAllText(f).Replace("\n", " ")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
