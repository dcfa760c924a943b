/*
 * Checks the parameter cell models. RevitParamModel reads display text and raw values and writes
 * edits through the executor; the obsolete async model does both as tasks; the calculated and
 * spatial models only read. Writes are queued, so each test that writes drains the executor before
 * checking the stored value. Lengths are stored in feet and expected back in millimetres, for
 * example 5000 / 304.8 feet shown as "5000 mm".
 */
using Autodesk.Revit.DB;
using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.Revit.Core.Models;
using Xunit;

namespace Tallenex.Revit.Core.Tests
{
    public class ParameterModelTests
    {
        [Fact]
        public async Task Revit_param_model_reads_values_and_writes_through_the_executor()
        {
            using var model = new TestModel();
            var length = new RevitParamModel(model.Wall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH), model.Exe);
            var width = model.WallType.LookupParameter("Width");
            var panels = model.Wall.LookupParameter("Panels");
            var mark = model.Wall.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

            // The text is read in display units: 4500 mm becomes 4500 / 304.8 feet, which is
            // checked below by multiplying back.
            new RevitParamModel(width, model.Exe).Value = "4500 mm";
            new RevitParamModel(panels, model.Exe).Value = "7";
            new RevitParamModel(mark, model.Exe).Value = "W2";
            // The setters return before the change is made; Drain waits until the queued writes
            // have run.
            await model.Drain();

            Assert.Equal("5000 mm", length.Value);
            // ValueRaw is also in display units: 5000, not the stored value in feet.
            Assert.Equal(5000.0, (double)length.ValueRaw, 6);
            Assert.Equal(4500.0, width.AsDouble() * 304.8, 6);
            Assert.Equal(7, panels.AsInteger());
            Assert.Equal("W2", mark.AsString());
        }

        [Fact]
        public async Task Revit_param_model_skips_non_whole_integers_and_read_only_parameters()
        {
            using var model = new TestModel();
            var panels = model.Wall.LookupParameter("Panels");
            var length = model.Wall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);

            // 2.5 is not a whole number, so the integer keeps its value of 3.
            new RevitParamModel(panels, model.Exe).Value = "2.5";
            // TestModel adds the length as read-only, so this write is skipped and the length
            // stays at 5000 mm.
            new RevitParamModel(length, model.Exe).Value = "4500";
            await model.Drain();

            Assert.Equal(3, panels.AsInteger());
            Assert.Equal(5000.0, length.AsDouble() * 304.8, 6);
        }

        [Fact]
        public async Task Async_param_model_reads_and_writes_on_the_executor()
        {
            using var model = new TestModel();
            var mark = model.Wall.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
#pragma warning disable CS0618
            var length = new AsyncRevitParamModel(model.Wall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH), model.Exe);
            var cell = new AsyncRevitParamModel(mark, model.Exe);

            Assert.Equal("5000 mm", await length.Value);
            Assert.Equal("W1", await cell.Value);
            // Setting Value to a task queues a write of the task's result, W3.
            cell.Value = Task.FromResult<object>("W3");
#pragma warning restore CS0618
            await model.Drain();

            Assert.Equal("W3", mark.AsString());
        }

        [Fact]
        public void Calculated_and_spatial_models_give_display_and_raw_values()
        {
            using var model = new TestModel();
            // The area is stored in square feet as 15 / 0.3048², and is expected to show as "15
            // m²" with a raw value of 15.
            var area = new CalculatedRevitParamModel(model.Wall.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED));
            // A string parameter added with a null value reads as an empty string, with the shared
            // EmptyValue as its raw value.
            var note = new CalculatedRevitParamModel(model.Wall.AddParameter("Note", StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, null));
            // Takes a length in feet directly: 3000 / 304.8 feet shows as "3000 mm".
            var elevation = new CalculatedDoubleParamModel(model.Doc, 3000 / 304.8);

            Assert.Equal("15 m²", area.Value);
            Assert.Equal(15.0, (double)area.ValueRaw, 6);
            Assert.Equal(("", ParametersConstants.EmptyValue), (note.Value, note.ValueRaw));
            Assert.Equal("3000 mm", elevation.Value);
            Assert.Equal(3000.0, (double)elevation.ValueRaw, 6);
            Assert.Equal("Zone A", new SpatialElementParamModel(model.Space, SpacialParam.Zone).Value);
            // The room was created without a zone, so its Zone cell is empty.
            Assert.Equal("", new SpatialElementParamModel(model.Room, SpacialParam.Zone).Value);
        }
    }
}
