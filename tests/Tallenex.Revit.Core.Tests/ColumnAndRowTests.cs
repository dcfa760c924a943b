/*
 * Checks that each kind of header turns an element's UniqueId into the right cell, and that the
 * row factory lays those cells out per element. Values come from the fixed TestModel: wall Mark
 * W1, door type width 900 mm, wall type width 200 mm, and the Roof Truss assembly around the beam.
 * Where the location reaches no element, or the element lacks the parameter, the tests expect
 * ConstantParameterModel.Empty, compared by reference.
 */
using Autodesk.Revit.DB;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.Revit.Core.Models;
using Tallenex.Revit.Core.ParamHeaders;
using Tallenex.Revit.Core.Services;
using Xunit;

namespace Tallenex.Revit.Core.Tests
{
    public class ColumnAndRowTests
    {
        /// <summary>
        /// The parameter enum is left as BuiltInParameter.INVALID, so these tests expect the header
        /// to find the parameter from the name alone, for example "Width" reaching the door type's
        /// DOOR_WIDTH.
        /// </summary>
        static RevitBuiltInParamHeader BuiltIn(TestModel m, ParamLocation loc, string name) =>
            new RevitBuiltInParamHeader(m.Doc, m.Exe, loc, "Data", name, BuiltInParameter.INVALID, false, "", "String");

        /// <summary>
        /// Header for the shared Fire Rating parameter, keyed by TestModel.FireRating.
        /// </summary>
        static RevitSharedParamHeader Shared(TestModel m, ParamLocation loc) =>
            new RevitSharedParamHeader(m.Doc, m.Exe, loc, "Data", "Fire Rating", TestModel.FireRating, false, "", "String");

        [Fact]
        public void Built_in_headers_read_the_element_each_location_selects()
        {
            using var model = new TestModel();
            // Gives the assembly a Mark, so the assembly location has something to read for the
            // beam it contains.
            model.Assembly.AddParameter(BuiltInParameter.ALL_MODEL_MARK, StorageType.String, SpecTypeId.String.Text, GroupTypeId.IdentityData, "A1");
            string door = model.Door.UniqueId, beam = model.Beam.UniqueId;

            Assert.Equal("W1", BuiltIn(model, ParamLocation.element, "Mark")[model.Wall.UniqueId].Value);
            Assert.Equal("900 mm", BuiltIn(model, ParamLocation.type, "Width")[door].Value);
            // The door is hosted by the wall, so the host location reads the wall's W1.
            Assert.Equal("W1", BuiltIn(model, ParamLocation.host, "Mark")[door].Value);
            // The expected 200 mm is the Width that TestModel gives the wall type.
            Assert.Equal("200 mm", BuiltIn(model, ParamLocation.MEP_flow, "Width")[door].Value);
            Assert.Equal("A1", BuiltIn(model, ParamLocation.assembly, "Mark")[beam].Value);
            // The beam has no host and no MEP_flow value, and the door belongs to no assembly, so
            // all three give the shared empty cell.
            Assert.Same(ConstantParameterModel.Empty, BuiltIn(model, ParamLocation.host, "Mark")[beam]);
            Assert.Same(ConstantParameterModel.Empty, BuiltIn(model, ParamLocation.MEP_flow, "Width")[beam]);
            Assert.Same(ConstantParameterModel.Empty, BuiltIn(model, ParamLocation.assembly, "Mark")[door]);
            // Family is stored as an element id, and the cell is expected as a ParamAsIdModel
            // showing the referenced type's name.
            var family = Assert.IsType<ParamAsIdModel>(BuiltIn(model, ParamLocation.element, "Family")[door]);
            Assert.Equal("Single 900", family.Value);
        }

        [Fact]
        public void Shared_header_finds_its_parameter_by_guid_after_a_rename()
        {
            using var model = new TestModel();
            // Renames only the definition's display name and keeps the GUID, so a header keyed by
            // GUID should still find EI30.
            model.Door.LookupParameter("Fire Rating").Definition.Name = "Fire Resistance";

            Assert.Equal("EI30", Shared(model, ParamLocation.element)[model.Door.UniqueId].Value);
            // The beam has no host, and the wall carries no Fire Rating, so both cells are empty.
            Assert.Same(ConstantParameterModel.Empty, Shared(model, ParamLocation.host)[model.Beam.UniqueId]);
            Assert.Same(ConstantParameterModel.Empty, Shared(model, ParamLocation.element)[model.Wall.UniqueId]);
        }

        [Fact]
        public void Calculated_headers_give_level_elevation_category_host_and_parameters()
        {
            using var model = new TestModel();
            // Builds a fresh calculated header on each call and reads its display value for one
            // element.
            object Cell(string name, Element e) => new CalculetedParamHeader(model.Doc, model.Exe, name)[e.UniqueId].Value;

            Assert.Equal("Level 1", Cell("Level", model.Door));
            // The level was created at 3000 / 304.8 feet, which is shown back as 3000 mm.
            Assert.Equal("3000 mm", Cell("Elevation", model.Door));
            Assert.Equal("Doors", Cell("Category", model.Door));
            // Host and Type are both expected as the wall type's name, Basic Wall 200.
            Assert.Equal("Basic Wall 200", Cell("Host", model.Door));
            Assert.Equal("Roof Truss", Cell("Assembly", model.Beam));
            Assert.Equal("Basic Wall 200", Cell("Type", model.Wall));
            Assert.Equal("W1", Cell("Mark", model.Wall));
            // The wall has no host, so its Host cell is the shared empty value.
            Assert.Same(ConstantParameterModel.Empty, new CalculetedParamHeader(model.Doc, model.Exe, "Host")[model.Wall.UniqueId]);
        }

        [Fact]
        public async Task Factory_rows_follow_the_headers_and_missing_guids_keep_their_place()
        {
            using var model = new TestModel();
            var headers = new IParamHeader[]
            {
                BuiltIn(model, ParamLocation.host, "Mark"), Shared(model, ParamLocation.element),
                new CalculetedParamHeader(model.Doc, model.Exe, "Level")
            };
            var factory = new RevitElementModelFactory(model.Doc, model.Exe, new TableHeaders { ParamHeaders = headers });

            // The unknown GUID sits between two real ones, to show that the result keeps one entry
            // per requested GUID, in request order.
            var rows = await factory.GetElementModelsAsync(new[] { model.Door.UniqueId, "no-such-guid", model.Wall.UniqueId });
            // The overload that takes element id values finds the same wall by its numeric id.
            var byId = await factory.GetElementModelsAsync(new[] { model.Wall.Id.Value });

            Assert.IsType<MissingElementModel>(rows[1]);
            Assert.Equal(model.Wall.UniqueId, rows[2].Guid);
            // Cells follow header order: the door's host Mark, then its Fire Rating, then its
            // level.
            Assert.Equal(new object[] { "W1", "EI30", "Level 1" }, rows[0].Select(c => c.Value));
            // Each cell of the wall row must equal what the matching header gives when it is read
            // directly.
            Assert.Equal(headers.Select(h => h[model.Wall.UniqueId].Value), rows[2].Select(c => c.Value));
            // A row can also be indexed by header UniqueId; the shared header's id is its GUID
            // string, and an unknown id gives the empty cell.
            Assert.Equal("EI30", rows[0][TestModel.FireRating.ToString()].Value);
            Assert.Same(ConstantParameterModel.Empty, rows[0]["no-such-header"]);
            Assert.Equal(model.Wall.UniqueId, Assert.Single(byId).Guid);
        }
    }
}
