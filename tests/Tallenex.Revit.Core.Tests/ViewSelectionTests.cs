/*
 * Exercises the Revit element helpers against an in-memory TestModel. RevitElementMagic covers
 * hiding, showing, isolating and temporary hiding in the active view, and RevitElementSelector
 * covers selecting and picking. Several equality comparers are checked through GroupBy and
 * Distinct. Each test builds its own disposable model and hands the helper the model's active UI
 * document and Exe. Selector calls that return nothing are only asserted after awaiting
 * model.Drain(), while awaited Magic calls are asserted straight away.
 */
using Autodesk.Revit.DB;
using Tallenex.ModelExporter.HardCore.CloudAPI.Data;
using Tallenex.Revit.Core.Services;
using Xunit;

namespace Tallenex.Revit.Core.Tests
{
    public class ViewSelectionTests
    {
        [Fact]
        public async Task Magic_hides_shows_isolates_and_resets_the_active_view()
        {
            using var model = new TestModel();
            var magic = new RevitElementMagic(model.App.ActiveUIDocument, model.Exe);
            string wall = model.Wall.UniqueId, door = model.Door.UniqueId;

            await magic.HideElements(new[] { wall, door });
            await magic.ShowElements(new[] { door });
            // The query repeats wall and adds an unknown id, yet the expected dictionary has one
            // entry per known element. Repeats therefore fold and "gone" is dropped. The door was
            // hidden and then shown again, so it reads as visible.
            var visible = await magic.GetElementVisibility(new[] { wall, door, wall, "gone" });
            Assert.Equal(new Dictionary<string, bool> { { wall, false }, { door, true } }, visible);

            // The unknown id is skipped, so only the door's Id ends up isolated.
            await magic.IsolateElements(new[] { door, "gone" });
            Assert.Equal(new[] { model.Door.Id }, model.View.TemporarilyIsolatedIds);
            await magic.ResetTempView();
            // After the reset, a temporary hide starts from nothing. The isolate set stays empty
            // and only the wall is hidden, with "gone" ignored.
            await magic.HideElementsTemporarel(new[] { "gone", wall });
            Assert.Empty(model.View.TemporarilyIsolatedIds);
            Assert.Equal(new[] { model.Wall.Id }, model.View.TemporarilyHiddenIds);
            await magic.ResetTempView();
            // A second reset leaves no temporary hide or isolate mode active.
            Assert.False(model.View.IsTemporaryHideIsolateActive());
        }

        [Fact]
        public async Task An_assembly_acts_through_its_members()
        {
            using var model = new TestModel();
            var magic = new RevitElementMagic(model.App.ActiveUIDocument, model.Exe);
            var assembly = new[] { model.Assembly.UniqueId };

            await magic.HideElements(assembly);
            await magic.IsolateElements(assembly);

            // The assembly id expands to its member beam. Visibility is keyed by the beam's
            // UniqueId rather than the assembly's, and it reads false from the earlier hide.
            Assert.Equal(new Dictionary<string, bool> { { model.Beam.UniqueId, false } }, await magic.GetElementVisibility(assembly));
            Assert.Equal(new[] { model.Beam.Id }, model.View.TemporarilyIsolatedIds);
        }

        [Fact]
        public async Task Selector_selects_unselects_and_picks()
        {
            using var model = new TestModel();
            var selector = new RevitElementSelector(model.App.ActiveUIDocument, model.Exe);
            string wall = model.Wall.UniqueId, door = model.Door.UniqueId, beam = model.Beam.UniqueId;

            // Wall is passed twice but is expected once. SelectOneMore appends beam and
            // UnselectElement removes door, which gives the expected order wall, beam.
            selector.SelectMany(new[] { wall, door, wall });
            selector.SelectOneMore(beam);
            selector.UnselectElement(door);
            await model.Drain();
            Assert.Equal(new[] { wall, beam }, await selector.GetSelectedAsync());
            // Select replaces the current selection rather than adding to it.
            await selector.Select(new[] { door });
            await model.Drain();
            Assert.Equal(new[] { door }, await selector.GetSelectedAsync());

            // Queued user picks are consumed in order, so PickElements returns beam then wall as
            // UniqueIds.
            model.App.ActiveUIDocument.Selection.UserPicks.Enqueue(new Reference(model.Beam));
            model.App.ActiveUIDocument.Selection.UserPicks.Enqueue(new Reference(model.Wall));
            Assert.Equal(new[] { beam, wall }, await selector.PickElements());
            Assert.False(model.View.IsTemporaryHideIsolateActive());
        }

        [Fact]
        public async Task Clear_leaves_nothing_selected_and_a_suspended_selector_does_nothing()
        {
            using var model = new TestModel();
            var selector = new RevitElementSelector(model.App.ActiveUIDocument, model.Exe);
            selector.SelectMany(new[] { model.Wall.UniqueId, model.Door.UniqueId });

            selector.ClearSelection();
            await model.Drain();
            Assert.Empty(await selector.GetSelectedAsync());

            selector.SelectOneMore(model.Beam.UniqueId);
            // Once suspended, select and unselect calls change nothing. Only the beam added before
            // suspension remains.
            selector.SelectionSuspended = true;
            selector.SelectMany(new[] { model.Wall.UniqueId });
            selector.SelectOne(model.Door.UniqueId);
            selector.SelectOneMore(model.Door.UniqueId);
            selector.UnselectElement(model.Beam.UniqueId);
            await model.Drain();
            Assert.Equal(new[] { model.Beam.UniqueId }, await selector.GetSelectedAsync());
        }

        [Fact]
        public void Family_comparer_puts_elements_of_one_family_together()
        {
            using var model = new TestModel();
            var door2 = new FamilyInstance(model.Doc, model.DoorType, model.Wall);
            // ELEM_FAMILY_PARAM is set to DoorType.Id, and with it the test expects door2 to group
            // with the existing door.
            door2.AddParameter(BuiltInParameter.ELEM_FAMILY_PARAM, StorageType.ElementId, new ForgeTypeId(), GroupTypeId.IdentityData, model.DoorType.Id);
            var elements = new Element[] { model.Door, model.Beam, door2 };

            var groups = elements.GroupBy(e => e, new RevitElementFamilyComparer()).Select(g => g.ToArray());

            Assert.Equal(new[] { new Element[] { model.Door, door2 }, new Element[] { model.Beam } }, groups);
            // Distinct keeps the first element of each family in input order.
            Assert.Equal(new Element[] { model.Door, model.Beam }, elements.Distinct(new RevitElementFamilyComparer()));
        }

        [Fact]
        public void Category_type_name_and_dto_comparers_fold_equal_keys()
        {
            using var model = new TestModel();
            var door2 = new FamilyInstance(model.Doc, model.DoorType);
            var wall2 = new Element(model.Doc, BuiltInCategory.OST_Walls);
            var width = model.WallType.LookupParameter("Width");

            // wall2 shares OST_Walls with the wall, so it is folded away.
            Assert.Equal(new[] { model.Wall, model.Door }, new[] { model.Wall, model.Door, wall2 }.Distinct(new RevitElementCategoryCompater()));
            var loose = new Element(model.Doc);
            // An element with no category hashes to 0.
            Assert.Equal(0, new RevitElementCategoryCompater().GetHashCode(loose));
            // Two category-less elements count as equal, so the second one is dropped.
            Assert.Equal(new[] { model.Wall, loose }, new[] { model.Wall, loose, new Element(model.Doc) }.Distinct(new RevitElementCategoryCompater()));
            // door2 is built on DoorType and folds into the existing door.
            Assert.Equal(new[] { model.Door, model.Wall }, new[] { model.Door, model.Wall, door2 }.Distinct(new RevitElementTypeCompater()));
            var parameters = new[] { width, model.DoorType.LookupParameter("Width"), model.Wall.LookupParameter("Mark") };
            // The Width parameters of the wall type and the door type compare equal by name. Only
            // the first Width and the Mark remain.
            Assert.Equal(new[] { width, parameters[2] }, parameters.Distinct(new RevitParamNameComparer()));
            var categories = new[] { new CategoryDto { CategoryId = 1, Name = "a" }, new CategoryDto { CategoryId = 1, Name = "b" }, new CategoryDto { CategoryId = 2, Name = "c" } };
            // Items are equal when their CategoryId matches, so "a" is kept over "b" and "c"
            // stands alone.
            Assert.Equal(new[] { "a", "c" }, categories.Distinct(new CategoryComparer()).Select(c => c.Name));
        }
    }
}
