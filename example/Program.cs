// Uses the library as the add-in would, on a small model built with the Revit stand-in
// (stubs/RevitAPI). The program plays the host (model, API thread) and the caller (services, table).
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Tallenex.ModelExporter.HardCore.Auth.Data;
using Tallenex.ModelExporter.HardCore.CloudAPI.Data;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.Core.Executors.Executors;
using Tallenex.Revit.Core.Extentions;
using Tallenex.Revit.Core.Services;

// ---- Host: the model (Revit would load it from a file). Internal units are feet.
const double Mm = 1 / 304.8;
// The model every service below reads; the same doc is handed to the executor and to each service.
var doc = new Document();
// Elevation is given in feet: 3000 * Mm is 3000 / 304.8, about 9.84.
var level = new Level(doc, "Level 1", 3000 * Mm);

var wallType = new ElementType(doc, BuiltInCategory.OST_Walls, "Basic Wall 200");
// Width sits on the type, so the table reads it with ParamLocation.type and not from the wall
// itself.
wallType.AddParameter("Width", StorageType.Double, SpecTypeId.Length, GroupTypeId.Constraints, 200 * Mm);
var wall = new Element(doc, BuiltInCategory.OST_Walls) { LevelId = level.Id };
// ELEM_TYPE_PARAM holds wallType.Id, naming the type the wall's type-level cells come from.
wall.AddParameter(BuiltInParameter.ELEM_TYPE_PARAM, StorageType.ElementId, new ForgeTypeId(), GroupTypeId.IdentityData, wallType.Id);
wall.AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, SpecTypeId.Length, GroupTypeId.Dimensions, 5000 * Mm, true);
// Mark W1 is the value the later write changes to W1-A.
wall.AddParameter(BuiltInParameter.ALL_MODEL_MARK, StorageType.String, SpecTypeId.String.Text, GroupTypeId.IdentityData, "W1");

var doorType = new FamilySymbol(doc, BuiltInCategory.OST_Doors, "Single 900");
doorType.AddParameter(BuiltInParameter.DOOR_WIDTH, StorageType.Double, SpecTypeId.Length, GroupTypeId.Dimensions, 900 * Mm);
var door = new FamilyInstance(doc, doorType, wall) { LevelId = level.Id };
// Fire Rating is a shared parameter on the door instance, so its column is taken at
// ParamLocation.element.
door.AddSharedParameter("Fire Rating", Guid.Parse("6a1c4b52-0f3e-4d8a-9b1e-2c7d5e8f9a01"), StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, "EI30");

var beamType = new FamilySymbol(doc, BuiltInCategory.OST_StructuralFraming, "Glulam 90x315");
// Species and grade sit on the beam's type; only Wood Species is a table column, read at
// ParamLocation.type.
beamType.AddSharedParameter("Wood Species", Guid.Parse("6a1c4b52-0f3e-4d8a-9b1e-2c7d5e8f9a02"), StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, "Spruce");
beamType.AddSharedParameter("Wood Grade", Guid.Parse("6a1c4b52-0f3e-4d8a-9b1e-2c7d5e8f9a04"), StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, "GL24h");
var beam = new FamilyInstance(doc, beamType) { LevelId = level.Id };
beam.AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, SpecTypeId.Length, GroupTypeId.Dimensions, 4000 * Mm, true);
// An integer on the beam instance that is not a table column; it is written later through its
// header.
beam.AddSharedParameter("Moisture Content", Guid.Parse("6a1c4b52-0f3e-4d8a-9b1e-2c7d5e8f9a03"), StorageType.Integer, SpecTypeId.Int.Integer, GroupTypeId.Data, 12);
new AssemblyInstance(doc, new[] { beam.Id }) { Name = "Roof Truss" };

new ViewSheet(doc, "A101 - Plan");
doc.ActiveView = new View(doc, "Level 1 Plan");

// ---- Host: start the API thread. The add-in creates its executor there (ExternalEvent.Create
// needs API context), here on the first Idling event.
using var app = new UIApplication(doc);
// Completed from the first Idling callback, so awaiting its task waits until the host is idle and
// the executor exists.
var created = new TaskCompletionSource<RevitAsyncEventExecutor>();
// Declared as null first so the lambda below can refer to itself and unsubscribe.
EventHandler<IdlingEventArgs> onIdling = null;
// Unsubscribing before creating the executor makes this handler run once even if Idling is raised
// again.
onIdling = (_, _) => { app.Idling -= onIdling; created.TrySetResult(new RevitAsyncEventExecutor(doc)); };
app.Idling += onIdling;
var exe = await created.Task;

// ---- Caller: the library's services, as the add-in builds them.
var categoryProvider = new RevitFilteredCategoryProvider(doc, exe);
// The extractor is built inside exe.Run, so its constructor runs on the thread that owns the
// model.
var extractor = await exe.Run(() => new RevitQuickParameterExtractor(doc, exe, categoryProvider));
var syncCache = new RevitSyncCache(new RevitDtoExtractor(doc, exe));

Console.WriteLine("== Categories (RevitFilteredCategoryProvider)");
var categories = await exe.Run(() => categoryProvider.GetFilterCategories());
foreach (var c in categories)
    Console.WriteLine($"  {c.Name,-20} {c.BuiltInName,-24} {c.ElementCount} element(s)");

// Every header the extractor collected, not only the table's columns.
var headers = extractor.AllParamHeaders.Values.ToArray();
Console.WriteLine($"\n== Headers (RevitQuickParameterExtractor): {headers.Length}, name [location]");
// Chunk(5) prints five headers per line: 12 headers give lines of 5, 5 and 2.
foreach (var line in headers.Select(h => $"{h.Name} [{h.Location}]").Chunk(5))
    Console.WriteLine("  " + string.Join(", ", line));

// The table shows a handful of the columns.
IParamHeader Column(string name, ParamLocation at) => headers.First(h => h.Name == name && h.Location == at);
// Eight columns; Column uses First, so a name and location that no header has throws
// InvalidOperationException here.
var table = new TableHeaders
{
    ParamHeaders = new[] { Column("Category", ParamLocation.calculate), Column("Level", ParamLocation.calculate),
        Column("Host", ParamLocation.calculate), Column("Mark", ParamLocation.element), Column("Width", ParamLocation.type),
        Column("Length", ParamLocation.element), Column("Fire Rating", ParamLocation.element), Column("Wood Species", ParamLocation.type) }
};
var factory = new RevitElementModelFactory(doc, exe, table);
var guids = categories.SelectMany(c => c.ElementGuids).ToArray();
var rows = await factory.GetElementModelsAsync(guids);

// The assembly has no type: its "Wood Species [type]" cell is empty, and RevitSharedParamHeader
// writes an empty line to the console on the way.
Console.WriteLine("\n== Rows (RevitElementModelFactory)");
Console.WriteLine("  " + string.Join(" | ", table.ParamHeaders.Select(h => h.Name)));
// Each row enumerates its cells in the order of table.ParamHeaders, matching the header line
// above.
foreach (var row in rows)
    Console.WriteLine("  " + string.Join(" | ", row.Select(cell => cell.Value)));

Console.WriteLine("\n== Writes through cells (queued on the executor)");
// First throws if no row has the wall's UniqueId.
var wallRow = rows.First(r => r.Guid == wall.UniqueId);
// A row's string indexer takes the header's UniqueId, not its name.
IParameterModel mark = wallRow[Column("Mark", ParamLocation.element).UniqueId], width = wallRow[Column("Width", ParamLocation.type).UniqueId];
// The header's indexer takes an element guid, so a cell can be had for any element without
// building a row.
IParameterModel moisture = Column("Moisture Content", ParamLocation.element)[beam.UniqueId]; // a cell outside the table
// Values are read before the writes so the printout can show old and new side by side.
var before = (mark: mark.Value, width: width.Value, moisture: moisture.Value);
mark.Value = "W1-A";
width.Value = "250";
moisture.Value = "15";
await exe.Run(() => { }); // queued after the writes: once it ran, they have run
Console.WriteLine($"  wall Mark:             {before.mark} -> {mark.Value}");
Console.WriteLine($"  wall type Width:       {before.width} -> {width.Value}");
Console.WriteLine($"  beam Moisture Content: {before.moisture} -> {moisture.Value}");

Console.WriteLine("\n== Sync data of the changed elements (RevitSyncCache + RevitDtoExtractor)");
// Both elements are marked Create; GetDeltaModel then runs on the executor to read them from the
// model.
syncCache.AddChanges(new[] { wall.UniqueId, beam.UniqueId }, SyncAction.Create);
var delta = await exe.Run(() => syncCache.GetDeltaModel());
foreach (var c in delta.Categories)
    Console.WriteLine($"  category {c.CategoryId} {c.BuildInName} ({c.Name})");
foreach (var e in delta.Elements)
{
    Console.WriteLine($"  {e.Action} {e.Category} {e.UniqueId}");
    foreach (var p in e.Parameters)
        Console.WriteLine($"      {p.Name} = {p.Value}");
}

Console.WriteLine("\n== Cloud project link (RevitDocumentExtentions)");
await exe.Run(d => d.SetInfiniProjectId(new ProjectData { ProjectIdentifier = "prj-0042", Endpoint = "https://cloud.tallenex.example/api" }));
var link = await exe.Run(d => d.GetInfiniProjectId());
Console.WriteLine($"  set:     {link.ProjectIdentifier} @ {link.Endpoint}");
// After removal the lookup on the next line gives null, which is printed as no link stored.
await exe.Run(d => d.UnsyncInfiniProject());
var after = await exe.Run(d => d.GetInfiniProjectId());
Console.WriteLine($"  removed: {(after == null ? "no link stored" : after.ProjectIdentifier)}");

// The caller's table: the columns it shows.
class TableHeaders : ITableHeaders
{
    /// <summary>
    /// Settable so the object initializer above can fill it; the interface asks only for a getter.
    /// </summary>
    public IParamHeader[] ParamHeaders { get; set; }
}
