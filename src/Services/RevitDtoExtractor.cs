/*
 * Turns Revit elements, looked up by unique id, into ElementDto and CategoryDto records packed
 * into a ModelSyncDto for syncing. GetImportData reads a full list of guids as Create actions
 * behind a cancellable progress window, and GetSyncDataAsync runs it through the injected
 * executor. GetSyncData handles a delta map where each guid carries its own action. Both build
 * each element through GetElementDto, which gathers mapped parameters via GetParameters and
 * GetWoodFramingParams. GetValue turns each parameter into a string or, for doubles, a number
 * converted by its spec type. Categories are collected once per category id, in the order they are
 * first met.
 */
using Tallenex.ElementUtils;
using Tallenex.ModelExporter.HardCore.CloudAPI.Data;
using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.ModelExporter.HardCore.UserInterface;
using Tallenex.ModelExporter.HardCore.UserInterface.Views;
using Tallenex.Revit.Core.Extentions;
using Tallenex.Revit.UnitUtilities;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Tallenex.Revit.Core.Services
{
    public class RevitDtoExtractor : IDtoExtractor
    {
        /// <summary>
        /// Document that guids are resolved against in both GetImportData and GetSyncData.
        /// </summary>
        private readonly Document document;
        /// <summary>
        /// Executor that GetSyncDataAsync hands GetImportData to, so the element reads and the
        /// window run inside its context.
        /// </summary>
        private readonly IAsyncExecutor exe;

        public event EventHandler<ProgressEventArgs> Progress;

        public RevitDtoExtractor(Document document, IAsyncExecutor exe)
        {
            this.document = document;
            this.exe = exe;
        }

        /// <summary>
        /// Builds one element record. Delete carries only UniqueId and Action, Create adds
        /// parameters and the category name, and any other action throws.
        /// </summary>
        public ElementDto GetElementDto(Element element, SyncAction action)
        {
            var dto = new ElementDto
            {
                UniqueId = element.UniqueId,
                Action = action
            };
            switch (action)
            {
                case SyncAction.Delete:
                    break;

                case SyncAction.Create:
                    dto.Parameters = GetParameters(element).ToList();
                    // Wood framing values are appended after the general ones, so an element in
                    // those categories gets both sets in one list.
                    dto.Parameters.AddRange(GetWoodFramingParams(element));
                    // Enum.GetName gives null when the category id matches no BuiltInCategory
                    // member.
                    dto.Category = Enum.GetName(typeof(BuiltInCategory), element.Category.Id.IntOrLong());
                    break;

                default:
                    throw new InvalidOperationException("Wtf Action");
            }

            return dto;
        }

        /// <summary>
        /// Only elements in any of the five listed structural, assembly or part categories get wood
        /// framing values, and every other element gets an empty array.
        /// </summary>
        private IEnumerable<ParameterSyncDto> GetWoodFramingParams(Element element)
        {

            if (element.IsElementOfCategory(BuiltInCategory.OST_StructuralFraming) ||
                                    element.IsElementOfCategory(BuiltInCategory.OST_Assemblies) ||
                                    element.IsElementOfCategory(BuiltInCategory.OST_Parts) ||
                                    element.IsElementOfCategory(BuiltInCategory.OST_StructConnections) ||
                                    element.IsElementOfCategory(BuiltInCategory.OST_StructuralTruss))
            {
                // Keeps shared parameters that have a value and whose definition name is a key in
                // WoodFaraming, and renames each one to the mapped export name. The sequence is
                // lazy and is enumerated once by the AddRange in GetElementDto.
                return element.GetInstanceAndTypeParameters()
                                    .Where(x => x.IsShared && x.HasValue
                                                && ParametersConstants.WoodFaraming.Keys.Contains(x.Definition.Name))
                                    .Select(x => new ParameterSyncDto
                                    {
                                        Name = ParametersConstants.WoodFaraming[x.Definition.Name],
                                        Value = GetValue(x)
                                    });
            }

            return new ParameterSyncDto[0];
        }

        /// <summary>
        /// Tries every key of ParametersConstants.All on the element, names each result with the
        /// mapped export name, and drops any whose value came back null. An empty string from
        /// GetValue is not null, so it stays.
        /// </summary>
        private IEnumerable<ParameterSyncDto> GetParameters(Element e)
        {
            return ParametersConstants.All.Keys.Select(parameter => new ParameterSyncDto
            {
                Name = ParametersConstants.All[parameter],
                Value = GetParameterValue(e, parameter)
            }).Where(x => x.Value != null);
        }

        private object GetParameterValue(Element element, string parameterName)
        {
            // Looks for an instance or type parameter first, and only if none is found falls back
            // to a calculated parameter of that name.
            var parameter = element.GetParameter_InstanceOrType(parameterName);

            if (parameter == null) parameter = element.GetCalculatedParameter(parameterName, false);

            // A lookup that yields an Element rather than a Parameter is exported by its Name.
            if (parameter is Element found) return found.Name;
            if (parameter is Parameter revitParameter) return GetValue(revitParameter);

            else return null;
        }

        /// <summary>
        /// Integers are sent as strings, doubles as converted numbers, and strings as stored. Other
        /// storage types use the display string when a value exists, else an empty string.
        /// </summary>
        private object GetValue(Parameter parameter)
        {
            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                    return parameter.AsInteger().ToString();

                case StorageType.Double:
                    return GetValueConvertedToMilimeters(parameter);

                case StorageType.String:
                    // AsString can give null, which GetParameters then filters out.
                    return parameter.AsString();

                default:
                    if (parameter.HasValue) return parameter.AsValueString();
                    else return string.Empty;
            }
        }

        /// <summary>
        /// Chooses the target unit from the parameter's spec type: length-like specs to
        /// millimeters, area specs to square millimeters, volume specs to cubic millimeters. Any
        /// other double is returned unconverted.
        /// </summary>
        private double GetValueConvertedToMilimeters(Parameter parameter)
        {
            // SectionProperty is grouped with the lengths here, and SectionModulus with the
            // volumes below, so each converts with that group's unit.
            if (parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.Length ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.CrackWidth ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.WireDiameter ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.CableTraySize ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ConduitSize ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DuctSize ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipingRoughness ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipeSize ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipeDimension ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipeInsulationThickness ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionDimension ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.BarDiameter ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DecimalSheetLength ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ReinforcementLength ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.HvacRoughness ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DuctInsulationThickness ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DuctLiningThickness ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionProperty)
            {
                return MyUnit.CovertFromAPI(UnitTypeId.Millimeters, parameter.AsDouble());
            }
            if (parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.Area ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ReinforcementArea ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionArea)
            {
                return MyUnit.CovertFromAPI(UnitTypeId.SquareMillimeters, parameter.AsDouble());
            }
            if (parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.Volume ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipingVolume ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ReinforcementVolume ||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionModulus)
            {
                return MyUnit.CovertFromAPI(UnitTypeId.CubicMillimeters, parameter.AsDouble());
            }
            return parameter.AsDouble();
        }

        /// <summary>
        /// The token source goes in whole because GetImportData hands it to the progress view model
        /// as well as reading its token.
        /// </summary>
        public async Task<ModelSyncDto> GetSyncDataAsync(IEnumerable<string> guids, CancellationTokenSource token)
        {
            return await exe.Run(() => GetImportData(guids, token)).ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the progress window, turns every guid into a Create record and collects distinct
        /// categories, then closes the window on both success and failure.
        /// </summary>
        public ModelSyncDto GetImportData(IEnumerable<string> guids, CancellationTokenSource tokenSource)
        {
            var progressViewModel = new ProgressViewModel(tokenSource);
            var token = tokenSource.Token;

            var window = new ProgressView
            {
                DataContext = progressViewModel,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize
            };

            window.Show();

            var result = new ModelSyncDto();
            var categories = new List<CategoryDto>();
            // Materializes the guids once so their count is fixed for the progress percentage and
            // the output array size.
            var allGuids = guids.ToArray();
            var dto = new ElementDto[allGuids.Length];

            try
            {
                for (int i = 0; i < allGuids.Length; i++)
                {
                    // Checked before each element, so a cancel raised through the progress view
                    // model stops the loop at the next guid and reaches the catch.
                    token.ThrowIfCancellationRequested();
                    // No null check here, unlike GetSyncData, so each guid is expected to resolve
                    // to an element.
                    var element = document.GetElement(allGuids[i]);
                    dto[i] = GetElementDto(element, SyncAction.Create);
                    // Linear scan of the categories seen so far. The first element of each
                    // category id adds it.
                    if (categories.All(x => x.CategoryId != element.Category.Id.IntOrLong()))
                        categories.Add(GetCategory(element));

                    // Copied into a local so the dispatcher callback uses this iteration's count.
                    var count = i + 1;
                    // Invoke blocks until the window's dispatcher runs the update at Background
                    // priority.
                    window.Dispatcher.Invoke(() =>
                                                {
                                                    // Integer percentage truncated after the division.
                                                    // With 8 guids, the third gives 3 * 100.0 / 8 =
                                                    // 37.5, shown as 37.
                                                    progressViewModel.Progress = (int)((count * 100.0) / allGuids.Length);
                                                    progressViewModel.Message = string.Format(
                                                        Pelvodor.Mui.Localization.GetString(
                                                            "messageReadingElementsFrom",
                                                            "Reading Elements... {1}/{2} from {0}"),
                                                        element.Category.Name, count, allGuids.Length);
                                                },
                                              System.Windows.Threading.DispatcherPriority.Background
                                        );
                }

                result.Categories = categories.ToArray();
                result.Elements = dto;
                window.Close();
                return result;
            }
            catch (Exception)
            {
                // On cancel or any other failure the window is closed before rethrowing.
                window.Close();
                throw;
            }
        }

        /// <summary>
        /// Builds a category record from the element's category: display name, BuiltInCategory name
        /// (null when the id is not an enum member), and numeric id.
        /// </summary>
        public CategoryDto GetCategory(Element element)
        {
            var category = new CategoryDto();
            category.Name = element.Category.Name;
            category.BuildInName = Enum.GetName(typeof(BuiltInCategory), element.Category.Id.IntOrLong());
            category.CategoryId = element.Category.Id.IntOrLong();
            return category;
        }

        /// <summary>
        /// Reads a delta map where each guid carries its own action, with no window, executor or
        /// cancellation. Output order follows the dictionary's key order.
        /// </summary>
        public ModelSyncDto GetSyncData(Dictionary<string, SyncAction> delta)
        {
            var result = new ModelSyncDto();
            var categories = new List<CategoryDto>();

            var guids = delta.Keys.ToArray();
            var dto = new ElementDto[guids.Length];

            for (int i = 0; i < guids.Length; i++)
            {
                // An element that no longer exists in the document goes out with its guid and
                // action only, and adds no category.
                var element = document.GetElement(guids[i]);
                var action = delta[guids[i]];
                dto[i] = element == null ? new ElementDto { UniqueId = guids[i], Action = action } : GetElementDto(element, action);
                // Same first-seen category rule as GetImportData, built inline with the same
                // fields GetCategory sets.
                if (element != null && categories.All(x => x.CategoryId != element.Category.Id.IntOrLong()))
                    categories.Add(new CategoryDto
                    {
                        Name = element.Category.Name,
                        BuildInName = Enum.GetName(typeof(BuiltInCategory), element.Category.Id.IntOrLong()),
                        CategoryId = element.Category.Id.IntOrLong()
                    });
            }

            result.Categories = categories.ToArray();
            result.Elements = dto;
            return result;
        }
    }
}
