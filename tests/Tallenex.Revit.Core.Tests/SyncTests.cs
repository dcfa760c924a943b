/*
 * Checks the sync export. RevitDtoExtractor turns a map from UniqueId to SyncAction into element
 * DTOs plus a category list, and RevitSyncCache gathers changes and hands them over as one delta.
 * Elements come back in the map's insertion order. Deletions carry only an id and an action;
 * creations also carry a category and parameter values, with wood-framing parameter names losing
 * their spaces and doubles converted from feet to millimetre units.
 */
using Autodesk.Revit.DB;
using Tallenex.ModelExporter.HardCore.CloudAPI.Data;
using Tallenex.Revit.Core.Services;
using Xunit;

namespace Tallenex.Revit.Core.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// ToDictionary throws if a DTO holds two parameters with the same name.
        /// </summary>
        private static Dictionary<string, object> Values(ElementDto dto) => dto.Parameters.ToDictionary(p => p.Name, p => p.Value);

        [Fact]
        public void Sync_data_gives_each_element_its_action()
        {
            using var model = new TestModel();
            var extractor = new RevitDtoExtractor(model.Doc, model.Exe);

            // "gone" is in no document, and the wall is marked for deletion while it still exists.
            var data = extractor.GetSyncData(new Dictionary<string, SyncAction> { { model.Door.UniqueId, SyncAction.Create }, { model.Wall.UniqueId, SyncAction.Delete }, { "gone", SyncAction.Delete } });

            var door = data.Elements[0];
            Assert.Equal((model.Door.UniqueId, SyncAction.Create, "OST_Doors"), (door.UniqueId, door.Action, door.Category));
            Assert.Equal("Level 1", Values(door)["Level"]);
            Assert.Equal("Basic Wall 200", Values(door)["Host"]);
            var wall = data.Elements[1];
            Assert.Equal((model.Wall.UniqueId, SyncAction.Delete), (wall.UniqueId, wall.Action));
            // A delete entry carries no parameters and no category.
            Assert.Null(wall.Parameters);
            Assert.Null(wall.Category);
            // The unknown GUID still gets its own Delete entry.
            Assert.Equal(("gone", SyncAction.Delete), (data.Elements[2].UniqueId, data.Elements[2].Action));
            // The wall's category is listed even though its DTO has none, and the unknown GUID
            // adds no category.
            Assert.Equal(new[] { "Doors", "Walls" }, data.Categories.Select(c => c.Name));
            // An action outside the enum's defined members is expected to throw.
            Assert.Throws<InvalidOperationException>(() => extractor.GetElementDto(model.Door, (SyncAction)9));
        }

        [Fact]
        public void Wood_framing_goes_only_to_framing_renamed_and_doubles_in_millimetres()
        {
            using var model = new TestModel();
            // The door now carries Wood Species as well, to show that the value is left out for
            // elements that are not framing.
            model.Door.AddSharedParameter("Wood Species", TestModel.WoodSpecies, StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, "Oak");
            // A bare framing element whose doubles are each one stored unit, so the converted
            // values show the conversion factor.
            var stud = new Element(model.Doc, BuiltInCategory.OST_StructuralFraming);
            stud.AddParameter("Elevation", StorageType.Double, SpecTypeId.Length, GroupTypeId.Data, 1.0);
            stud.AddParameter("Host", StorageType.Double, SpecTypeId.Area, GroupTypeId.Data, 1.0);
            stud.AddParameter("Assembly", StorageType.Double, SpecTypeId.Volume, GroupTypeId.Data, 1.0);
            stud.AddSharedParameter("Wood Grade", Guid.NewGuid(), StorageType.Double, SpecTypeId.Angle, GroupTypeId.Data, 0.5);
            var delta = new[] { model.Beam, stud, model.Door }.ToDictionary(e => e.UniqueId, e => SyncAction.Create);

            var data = new RevitDtoExtractor(model.Doc, model.Exe).GetSyncData(delta);

            var beam = Values(data.Elements[0]);
            // Names lose their spaces, and the integer moisture content 12 comes back as the
            // string "12".
            Assert.Equal(("Spruce", "12", "Roof Truss"), (beam["WoodSpecies"], beam["MoistureContent"], beam["Assembly"]));
            var values = Values(data.Elements[1]);
            // One foot becomes 304.8 mm, one square foot 304.8² mm² and one cubic foot 304.8³ mm³,
            // while the angle of 0.5 is left unconverted.
            Assert.Equal(304.8, (double)values["Elevation"], 6);
            Assert.Equal(304.8 * 304.8, (double)values["Host"], 6);
            Assert.Equal(304.8 * 304.8 * 304.8, (double)values["Assembly"], 3);
            Assert.Equal(0.5, values["WoodGrade"]);
            Assert.DoesNotContain("WoodSpecies", Values(data.Elements[2]).Keys);
            // The beam and the stud share a single framing entry.
            Assert.Equal(new[] { "OST_StructuralFraming", "OST_Doors" }, data.Categories.Select(c => c.BuildInName));
        }

        [Fact]
        public void Cache_gives_the_changes_as_dtos()
        {
            using var model = new TestModel();
            var cache = new RevitSyncCache(new RevitDtoExtractor(model.Doc, model.Exe));

            // GetDeltaModel turns the recorded change into a full DTO that includes the category.
            cache.AddChanges(new[] { model.Door.UniqueId }, SyncAction.Create);
            var data = cache.GetDeltaModel();

            Assert.Equal(model.Door.UniqueId, Assert.Single(data.Elements).UniqueId);
            Assert.Equal("OST_Doors", data.Elements[0].Category);
            Assert.Equal("OST_Doors", Assert.Single(data.Categories).BuildInName);
        }

        [Fact]
        public void Later_actions_replace_earlier_ones_and_merge_keeps_the_others()
        {
            using var model = new TestModel();
            var cache = new RevitSyncCache(new RevitDtoExtractor(model.Doc, model.Exe));

            cache.AddChanges(new[] { model.Door.UniqueId, model.Wall.UniqueId }, SyncAction.Create);
            // A second action for the same GUID replaces the first, and the entry keeps its
            // original position.
            cache.AddChanges(new[] { model.Door.UniqueId }, SyncAction.Delete);
            // The merge overwrites the wall's action and appends the beam, leaving the door's
            // action as it was.
            cache.MergeChanges(new Dictionary<string, SyncAction> { { model.Wall.UniqueId, SyncAction.Delete }, { model.Beam.UniqueId, SyncAction.Create } });

            var actions = cache.GetDeltaModel().Elements.Select(e => (e.UniqueId, e.Action));
            Assert.Equal(new[] { (model.Door.UniqueId, SyncAction.Delete), (model.Wall.UniqueId, SyncAction.Delete), (model.Beam.UniqueId, SyncAction.Create) }, actions);
        }
    }
}
