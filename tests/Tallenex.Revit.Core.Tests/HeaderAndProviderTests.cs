/*
 * Checks how headers are collected and how categories and elements are offered. Header keys take
 * three forms here: name, underscore and location for built-in parameters, "_calculate" for
 * calculated ones, and the GUID string for shared ones. The providers are expected to list
 * categories in the order in which TestModel creates their elements.
 */
using Autodesk.Revit.DB;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.Revit.Core.ParamHeaders;
using Tallenex.Revit.Core.Services;
using Xunit;

namespace Tallenex.Revit.Core.Tests
{
    public class HeaderAndProviderTests
    {
        /// <summary>
        /// Uses the enum name as both the display name and the built-in name, and the enum value as
        /// the id.
        /// </summary>
        static CategoryModel Cat(BuiltInCategory c, bool check = true) => new CategoryModel(c.ToString(), c.ToString(), (long)c) { IsChecked = check };

        [Fact]
        public void Quick_extractor_collects_headers_of_every_location_and_identity_columns()
        {
            using var model = new TestModel();
            var extractor = new RevitQuickParameterExtractor(model.Doc, model.Exe, new RevitFilteredCategoryProvider(model.Doc, model.Exe));
            var all = extractor.AllParamHeaders;
            string door = model.Door.UniqueId, fire = TestModel.FireRating.ToString();

            Assert.IsType<CalculetedParamHeader>(all["Level_calculate"]);
            // The door's MEP_flow Width gives the 200 mm that TestModel sets on the wall type.
            Assert.Equal("200 mm", all["Width_MEP_flow"][door].Value);
            Assert.Equal("W1", all["Mark_host"][door].Value);
            Assert.Equal("900 mm", all["Width_type"][door].Value);
            Assert.Equal("EI30", all[fire][door].Value);
            // Identity columns are element-location headers over the element's id, its UniqueId
            // and its export id.
            Assert.Equal(model.Door.Id.ToString(), all["Element Id_element"][door].Value);
            Assert.Equal(door, all["UniqueId_element"][door].Value);
            Assert.Equal(ExportUtils.GetExportId(model.Doc, model.Door.Id).ToString(), all["RevitExportId_element"][door].Value);

            // For one door, the result should include its shared, type and calculated columns.
            var ids = extractor.ParameterHeaders(new[] { door }).Select(h => h.UniqueId).ToList();
            Assert.Contains(fire, ids);
            Assert.Contains("Width_type", ids);
            Assert.Contains("Category_calculate", ids);
            // Only the type and host locations are requested, for the door and the beam. The
            // expected order puts type headers first (the door type's Width, then the beam type's
            // Wood Species), then the wall's parameters as host, in the order TestModel adds them;
            // the beam has no host and adds nothing there.
            var byLocation = extractor.ParameterHeaders(new[] { door, model.Beam.UniqueId }, new List<ParamLocation> { ParamLocation.type, ParamLocation.host });
            Assert.Equal(new[] { "Width_type", TestModel.WoodSpecies.ToString(), "Type_host", "Length_host", "Area_host", "Mark_host", "Panels_host" },
                byLocation.Select(h => h.UniqueId));
            // ToList enumerates the result, so the NotSupportedException for the calculate
            // location surfaces even if the headers are produced lazily.
            Assert.Throws<NotSupportedException>(() => extractor.ParameterHeaders(new[] { door }, new List<ParamLocation> { ParamLocation.calculate }).ToList());
        }

        [Fact]
        public void Obsolete_extractor_prefers_type_headers_for_guids()
        {
            using var model = new TestModel();
            // Gives the door type the same GUID that the door instance already carries, with a
            // different value, so it is visible whether the instance or the type is chosen.
            model.DoorType.AddSharedParameter("Fire Rating", TestModel.FireRating, StorageType.String, SpecTypeId.String.Text, GroupTypeId.Data, "EI60");
#pragma warning disable CS0618
            var extractor = new RevitParameterExtractor(model.Doc, model.Exe);
#pragma warning restore CS0618

            Assert.Contains("Width_type", extractor.AllParamHeaders.Keys);
            var headers = extractor.ParameterHeaders(new[] { model.Door.UniqueId });
            // Exactly one Fire Rating header is expected, at the type location and reading EI60
            // rather than the instance's EI30.
            var fire = Assert.Single(headers, h => h.UniqueId == TestModel.FireRating.ToString());
            Assert.Equal(ParamLocation.type, fire.Location);
            Assert.Equal("EI60", fire[model.Door.UniqueId].Value);
            Assert.Contains(headers, h => h.UniqueId == "Family_element");
            model.Room.AddParameter(BuiltInParameter.ALL_MODEL_MARK, StorageType.String, SpecTypeId.String.Text, GroupTypeId.IdentityData, "R1");
            // The room holds only the Mark added just above, and the unknown GUID is expected to
            // add nothing, so a single header remains.
            Assert.Equal("Mark_element", Assert.Single(extractor.ParameterHeaders(new[] { model.Room.UniqueId, "gone" })).UniqueId);
        }

        [Fact]
        public async Task Category_provider_offers_only_categories_with_instances()
        {
            using var model = new TestModel();
            // A furniture type with no instance; it must not show up in the category list.
            new FamilySymbol(model.Doc, BuiltInCategory.OST_Furniture, "Desk");
            var provider = new RevitFilteredCategoryProvider(model.Doc, model.Exe);

            var categories = provider.GetFilterCategories();
            var guids = await provider.GetElementGuidsFromCategoriesAsync(new[] { Cat(BuiltInCategory.OST_Walls), Cat(BuiltInCategory.OST_StructuralFraming) });

            // The expected order follows the order in which TestModel creates elements; levels,
            // views, sheets and the furniture type add no categories.
            Assert.Equal(new[] { "OST_Walls", "OST_Doors", "OST_StructuralFraming", "OST_Assemblies", "OST_Rooms", "OST_MEPSpaces" },
                categories.Select(c => c.BuiltInName));
            // OST_Walls holds both the wall and its type, yet every count is expected to be 1, so
            // only instances are counted.
            Assert.All(categories, c => Assert.Equal(1, c.ElementCount));
            Assert.Equal("Doors", categories[1].Name);
            Assert.Equal(new[] { model.Door.UniqueId }, categories[1].ElementGuids);
            // GUIDs come back in the order the categories were requested: the wall, then the beam.
            Assert.Equal(new[] { model.Wall.UniqueId, model.Beam.UniqueId }, guids);
        }

        [Fact]
        public async Task Element_provider_gives_rows_and_only_checked_categories_give_guids()
        {
            using var model = new TestModel();
            // A single Category column, so each row reduces to one cell naming its category.
            var headers = new TableHeaders { ParamHeaders = new IParamHeader[] { new CalculetedParamHeader(model.Doc, model.Exe, "Category") } };
            var provider = new RevitFilteredElementProvider(model.Doc, model.Exe,
                new RevitElementModelFactory(model.Doc, model.Exe, headers), InfiniConstants.BimNavigatorHardCodedCategories);

            var all = provider.GetAllModelElements();
            // The Doors category is passed unchecked, yet the door is expected back, so this call
            // ignores IsChecked.
            var doors = await provider.GetElementsFromCategoriesAsync(new[] { Cat(BuiltInCategory.OST_Doors, false) });
            // This call skips unchecked categories, so only the wall comes back, and a request
            // with nothing checked returns nothing.
            var guids = await provider.GetElementGuidsFromCategories(new[] { Cat(BuiltInCategory.OST_Walls), Cat(BuiltInCategory.OST_Doors, false) });
            Assert.Empty(await provider.GetElementGuidsFromCategories(new[] { Cat(BuiltInCategory.OST_Walls, false) }));
            // An empty category array yields no rows.
            Assert.Empty(await provider.GetElementsFromCategoriesAsync(new CategoryModel[0]));

            Assert.Equal(new[] { "Walls", "Doors", "Structural Framing", "Assemblies", "Rooms", "Spaces" }, all.Select(r => r.Single().Value));
            Assert.Equal(model.Door.UniqueId, Assert.Single(doors).Guid);
            Assert.Equal(new[] { model.Wall.UniqueId }, guids);
        }
    }
}
