/*
 * Builds the small Revit model that the tests share: a level, a wall and its type, a door hosted
 * in the wall, a framing beam inside an assembly, a view, a sheet, a room, and a space with a
 * zone. Lengths, areas and volumes are stored in feet, so millimetre figures are divided by 304.8
 * on the way in. After building the model, the constructor starts the UIApplication's API thread
 * and blocks until an executor has been created on that thread; Dispose stops the thread. Every
 * test creates its own TestModel, so no elements are shared between tests.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.Core.Executors.Executors;

namespace Tallenex.Revit.Core.Tests
{
    /// <summary>
    /// A small model built with the Revit stand-in, the host's API thread and the executor the
    /// add-in runs its work on.
    /// </summary>
    public sealed class TestModel : IDisposable
    {
        /// <summary>
        /// Fixed GUIDs for the three shared parameters, so tests can build headers for them and
        /// look up their values.
        /// </summary>
        public static readonly Guid FireRating = new Guid("6a1c4b52-0f3e-4d8a-9b1e-2c7d5e8f9a01");
        public static readonly Guid WoodSpecies = new Guid("6a1c4b52-0f3e-4d8a-9b1e-2c7d5e8f9a02");
        public static readonly Guid MoistureContent = new Guid("6a1c4b52-0f3e-4d8a-9b1e-2c7d5e8f9a03");

        /// <summary>
        /// Field initialisers run before the constructor body, so Doc already exists when the
        /// elements are created.
        /// </summary>
        public readonly Document Doc = new Document();
        public readonly UIApplication App;
        public readonly RevitAsyncEventExecutor Exe;
        public readonly Level Level;
        public readonly ElementType WallType;
        public readonly Element Wall;
        public readonly FamilySymbol DoorType;
        public readonly FamilyInstance Door;
        public readonly FamilySymbol BeamType;
        public readonly FamilyInstance Beam;
        public readonly AssemblyInstance Assembly;
        public readonly View View;
        public readonly ViewSheet Sheet;
        public readonly Room Room;
        public readonly Space Space;

        public TestModel()
        {
            // An elevation of 3000 mm, stored in feet.
            Level = new Level(Doc, "Level 1", 3000 / 304.8);

            WallType = new ElementType(Doc, BuiltInCategory.OST_Walls, "Basic Wall 200");
            WallType.AddParameter("Width", StorageType.Double, SpecTypeId.Length, GroupTypeId.Constraints, 200 / 304.8);
            Wall = new Element(Doc, BuiltInCategory.OST_Walls) { LevelId = Level.Id };
            // The wall gets its type through ELEM_TYPE_PARAM, which holds WallType's id.
            Wall.AddParameter(BuiltInParameter.ELEM_TYPE_PARAM, StorageType.ElementId, new ForgeTypeId(), GroupTypeId.IdentityData, WallType.Id);
            // The trailing true makes the parameter read-only; a write test relies on the length
            // rejecting changes.
            Wall.AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, SpecTypeId.Length, GroupTypeId.Dimensions, 5000 / 304.8, true);
            // 15 m², stored in square feet as 15 / 0.3048².
            Wall.AddParameter(BuiltInParameter.HOST_AREA_COMPUTED, StorageType.Double, SpecTypeId.Area, GroupTypeId.Dimensions, 15 / (0.3048 * 0.3048), true);
            Wall.AddParameter(BuiltInParameter.ALL_MODEL_MARK, StorageType.String, SpecTypeId.String.Text, GroupTypeId.IdentityData, "W1");
            Wall.AddParameter("Panels", StorageType.Integer, SpecTypeId.Int.Integer, GroupTypeId.Data, 3);

            DoorType = new FamilySymbol(Doc, BuiltInCategory.OST_Doors, "Single 900");
            DoorType.AddParameter(BuiltInParameter.DOOR_WIDTH, StorageType.Double, SpecTypeId.Length, GroupTypeId.Dimensions, 900 / 304.8);
            // Passing the wall makes it the door's host.
            Door = new FamilyInstance(Doc, DoorType, Wall) { LevelId = Level.Id };
            Door.AddParameter(BuiltInParameter.ELEM_FAMILY_PARAM, StorageType.ElementId, new ForgeTypeId(), GroupTypeId.IdentityData, DoorType.Id);
            Door.AddSharedParameter("Fire Rating", FireRating, StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, "EI30");

            BeamType = new FamilySymbol(Doc, BuiltInCategory.OST_StructuralFraming, "Glulam 90x315");
            BeamType.AddSharedParameter("Wood Species", WoodSpecies, StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, "Spruce");
            // The beam gets no host, so host-location reads on it give the empty cell.
            Beam = new FamilyInstance(Doc, BeamType) { LevelId = Level.Id };
            Beam.AddParameter(BuiltInParameter.ELEM_FAMILY_PARAM, StorageType.ElementId, new ForgeTypeId(), GroupTypeId.IdentityData, BeamType.Id);
            Beam.AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, SpecTypeId.Length, GroupTypeId.Dimensions, 4000 / 304.8, true);
            // 0.1134 m³, stored in cubic feet.
            Beam.AddParameter(BuiltInParameter.HOST_VOLUME_COMPUTED, StorageType.Double, SpecTypeId.Volume, GroupTypeId.Dimensions, 0.1134 / (0.3048 * 0.3048 * 0.3048), true);
            Beam.AddParameter(BuiltInParameter.ROOF_SLOPE, StorageType.Double, SpecTypeId.Angle, GroupTypeId.Dimensions, 0.5);
            Beam.AddSharedParameter("Moisture Content", MoistureContent, StorageType.Integer, SpecTypeId.Int.Integer, GroupTypeId.Data, 12);
            // The assembly holds only the beam, so the door belongs to no assembly.
            Assembly = new AssemblyInstance(Doc, new[] { Beam.Id }) { Name = "Roof Truss" };

            View = new View(Doc, "Level 1 Plan");
            // Made active before the application is created, so ActiveUIDocument.ActiveView
            // returns it.
            Doc.ActiveView = View;
            Sheet = new ViewSheet(Doc, "A101 - Plan");
            Room = new Room(Doc, "Office", "101");
            // Only the space gets a zone; the room has none.
            Space = new Space(Doc, "Office", "101", new Zone(Doc, "Zone A"));

            // Starts the API thread; from this point Idling is raised whenever no external event
            // is pending.
            App = new UIApplication(Doc);
            // The executor binds its external event to the application whose API thread creates
            // it, as the add-in does at start-up.
            var created = new TaskCompletionSource<RevitAsyncEventExecutor>();
            // Declared before it is assigned so the lambda can refer to itself when it
            // unsubscribes.
            EventHandler<IdlingEventArgs> onIdling = null;
            onIdling = (s, e) =>
            {
                // Unsubscribes before creating the executor so that later idle passes create no
                // second one; TrySetResult also tolerates a repeat.
                App.Idling -= onIdling;
                // This runs on the API thread, where UIApplication.Current returns this App even
                // if another test has since created a newer one.
                created.TrySetResult(new RevitAsyncEventExecutor(Doc));
            };
            App.Idling += onIdling;
            // Blocks the constructor until the API thread has been idle once, which happens after
            // a 20 ms wait with nothing queued.
            Exe = created.Task.Result;
        }

        /// <summary>
        /// Waits until everything queued on the executor before this call has run.
        /// </summary>
        public Task Drain()
        {
            // An exception from an earlier action stays in that action's own task, so Drain still
            // completes normally after a failure.
            return Exe.Run(() => { });
        }

        public void Dispose()
        {
            // Sets the stop flag and wakes the thread without waiting for it to end; it is a
            // background thread, so it does not keep the process running.
            App.Dispose();
        }
    }

    /// <summary>
    /// The table headers a caller hands to the row factory.
    /// </summary>
    public class TableHeaders : ITableHeaders
    {
        /// <summary>
        /// Settable so that tests can fill it in an object initialiser.
        /// </summary>
        public IParamHeader[] ParamHeaders { get; set; }
    }
}
