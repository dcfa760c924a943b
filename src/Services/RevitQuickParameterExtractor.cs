/*
 * Builds export parameter headers for a Revit document by reading parameters from an element and
 * from related elements: its type, its host, its host's type or its assembly. The three-argument
 * constructor precomputes AllParamHeaders from the categories the category provider returns, using
 * one sample element per category plus calculated headers, and AsyncParameterHeaders hands back
 * that precomputed set. The ParameterHeaders overloads read the requested guids on demand and drop
 * duplicates by UniqueId through ParamHeaderComparer. For each location, GetElementByLocation
 * picks the element to read and BuildParamHeaders turns its parameters into shared or built-in
 * headers.
 */
using System.Diagnostics;
using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.Pelvodor.Mui;
using Tallenex.ElementUtils;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.Core.ParamHeaders;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;
using Category = Autodesk.Revit.DB.Category;
using Tallenex.CollectionExtensions;


namespace Tallenex.Revit.Core.Services;

/// <summary>
/// Класс предоставляет параметры для экспорта модели в Bim-Cloud
/// </summary>
public class RevitQuickParameterExtractor : IParameterExtractor
{
  /// <summary>
  /// Empty when the two-argument constructor was used, since only the other constructor fills it.
  /// </summary>
  public Dictionary<string, IParamHeader> AllParamHeaders => allParamHeaders;
  private readonly Document doc;
  private IAsyncExecutor exe;
  private IEnumerable<CategoryModel> selectedCategories;
  private Dictionary<string, IParamHeader> allParamHeaders = new(50);
  /// <summary>
  /// Set only by the three-argument constructor; the two-argument one leaves it null.
  /// </summary>
  private IFilteredCategoryProvider categoryProvider;

  public RevitQuickParameterExtractor(Document doc, IAsyncExecutor exe, IFilteredCategoryProvider categoryProvider)
  {
    this.exe = exe;
    this.doc = doc;
    this.categoryProvider = categoryProvider;
    // GetAllParams already keeps one header per UniqueId, so Dictionary.Add meets no duplicate key
    // here.
    GetAllParams(categoryProvider.GetFilterCategories()).ToList()
      .ForEach(x => allParamHeaders.Add(x.UniqueId, x));
  }


  /// <summary>
  /// Leaves AllParamHeaders empty, so AsyncParameterHeaders returns an empty array for an instance
  /// built this way.
  /// </summary>
  public RevitQuickParameterExtractor(Document doc, IAsyncExecutor exe)
  {
    this.exe = exe;
    this.doc = doc;
  }

  public async Task<IParamHeader[]> AsyncParameterHeaders(string[] guids)
  {
    // Returns the headers built in the constructor, copied on a thread-pool task rather than
    // through exe.
    return await Task.Run(() => allParamHeaders.Values.ToArray());
  }

  public IParamHeader[] ParameterHeaders(string[] guids)
  {
    // Keyed by UniqueId, so HashSet.Add keeps the first header of each id: element, type, host and
    // host-type headers, then identity headers, then calculated ones.
    HashSet<IParamHeader> set = new(new ParamHeaderComparer());
    // Only one element per category is inspected, and a guid that resolves to no element is skipped.
    Element[] instances = guids.Select(x => doc.GetElement(x)).Where(x => x != null).DistinctByExt(x => x.Category).ToArray();

    foreach (Element instance in instances)
    {
      foreach (IParamHeader param in GetAllParams(instance))
      {
        set.Add(param);
      }
    }

    foreach (var p in ListCalculatedParamHeaders())
    {
      set.Add(p);
    }

    return set.ToArray();
  }

  public IEnumerable<IParamHeader> ParameterHeaders(string[] guids, List<ParamLocation> paramLocations)
  {
    // Results come location by location, then guid by guid, and the first header of each UniqueId
    // wins.
    return CollectParamHeadersByLocations(guids, paramLocations).DistinctByExt(x => x, new ParamHeaderComparer());
  }

  private IEnumerable<IParamHeader> CollectParamHeadersByLocations(string[] guids, List<ParamLocation> paramLocations)
  {
    // An iterator: nothing, including this check and the GetElement calls, runs until the result
    // is enumerated, and null or empty input yields an empty sequence.
    if (guids == null || guids.Length == 0 || paramLocations == null || paramLocations.Count == 0)
    {
      yield break;
    }

    foreach (var loc in paramLocations)
    {
      foreach (var guid in guids)
      {
        Element element = doc.GetElement(guid);
        if (element != null)
        {
          foreach (var p in GetParamsByLocation(element, loc))
          {
            yield return p;
          }
        }
      }
    }
  }

  public async Task<IParamHeader[]> GetHeadersByCategory(CategoryModel[] categories)
  {
    // Runs the category scan through the executor, which is where the Revit API is called.
    return await exe.Run(() => GetAllParams(categories));
  }

  IParamHeader[] GetAllParams(CategoryModel[] categories)
  {
    List<IParamHeader> headers = new List<IParamHeader>(300);
    headers.AddRange(ListCalculatedParamHeaders());
    foreach (var category in categories)
    {
      // Only each category's first guid is read; an empty list gives null, which
      // GetAllParams(string) turns into no headers.
      headers.AddRange(GetAllParams(category.ElementGuids.FirstOrDefault()));
    }

    // Calculated headers are added first, and the first header of each UniqueId is kept.
    return headers.DistinctByExt(x => x.UniqueId).ToArray();
  }

  IEnumerable<IParamHeader> GetAllParams(string guid)
  {
    // Null or blank guids give no headers, and an unknown UniqueId resolves to null, which the
    // next overload also maps to none.
    if (string.IsNullOrWhiteSpace(guid)) return Array.Empty<IParamHeader>();
    return GetAllParams(doc.GetElement(guid));
  }

  IEnumerable<IParamHeader> GetAllParams(Element instElement)
  {
    if (instElement == null) return Array.Empty<IParamHeader>();
    // Identity headers hold no value yet; the lambda looks up the element by the string it is
    // later given and reads its Id at that time.
    var idHeader = new DynamiclyCalulatedHeader("Element Id", ParamLocation.element, "Identity",
      s => new ConstantParameterModel(doc.GetElement(s).Id.ToString()));


    var uniqueIdHeader = new DynamiclyCalulatedHeader("UniqueId", ParamLocation.element, "Identity",
      s => new ConstantParameterModel(doc.GetElement(s).UniqueId));
    // ExportUtils.GetExportId gives a Guid for the element id, written out as text.
    var exportIdHeader = new DynamiclyCalulatedHeader("RevitExportId", ParamLocation.element, "Identity",
      s => new ConstantParameterModel(ExportUtils.GetExportId(doc, doc.GetElement(s).Id).ToString()));
    List<IParamHeader> calculatedHeaders = new() { idHeader, exportIdHeader, uniqueIdHeader };
    IEnumerable<IParamHeader> elementHeaders = GetParamsByLocation(instElement, ParamLocation.element);
    IEnumerable<IParamHeader> typeHeaders = GetParamsByLocation(instElement, ParamLocation.type);
    IEnumerable<IParamHeader> hostHeaders = GetParamsByLocation(instElement, ParamLocation.host);
    // MEP_flow resolves to the host's type element, so these are host-type parameters; assembly
    // location is not read here.
    IEnumerable<IParamHeader> hostTypeHeaders = GetParamsByLocation(instElement, ParamLocation.MEP_flow);

    // Concatenation order matters to callers that keep the first header per UniqueId: element
    // parameters take priority over type, host and host-type ones.
    return elementHeaders.Concat(typeHeaders).Concat(hostHeaders).Concat(hostTypeHeaders).Concat(calculatedHeaders);
  }

  /// <summary>
  /// Для каждого типа элемента от которого следует брать параметы у элемента есть элемент от которого брать эти параметры
  /// </summary>
  /// <exception cref="NotSupportedException"></exception>
  Element GetElementByLocation(Element instance, ParamLocation location)
  {
    switch (location)
    {
      case ParamLocation.element:
        return instance;
      case ParamLocation.type:
        // A null here yields null, and GetParamsByLocation then returns no headers for this
        // location.
        var typeId = instance.GetTypeId();

        if (typeId == null) return null;
        return doc.GetElement(typeId);
      case ParamLocation.host:
        return CalculatedParams.GetHost(instance);
      case ParamLocation.MEP_flow:
        Element host = CalculatedParams.GetHost(instance);
        if (host == null) return null;
        // Returns the type of the host, matching how MEP_flow is treated in GetAllParams.
        return doc.GetElement(host.GetTypeId());
      case ParamLocation.assembly:
        return CalculatedParams.GetAssembly(instance);
      // Any other location value throws, with a localized message that falls back to the English
      // text.
      default: throw new NotSupportedException(string.Format(Localization.GetString("messageNotSupportedElementLocation", "Not supported Element Location {0}"), location));
    }
  }

  IEnumerable<IParamHeader> GetParamsByLocation(Element instance, ParamLocation location)
  {
    try
    {
      // Runs at call time, since this method is not an iterator, so an unsupported location throws
      // here rather than on enumeration.
      Element el = GetElementByLocation(instance, location);
      if (el == null) return new List<IParamHeader>(0);
      return BuildParamHeaders(el.Parameters, location);
    }
    catch (NotSupportedException e)
    {
      // Logs the unsupported-location error, then rethrows it unchanged; other exceptions are not
      // caught here.
      Trace.TraceError(e.Message);
      throw;
    }
  }

  /// <summary>
  /// Lazy iterator: headers are created when enumerated, and each enumeration creates new header
  /// objects.
  /// </summary>
  IEnumerable<IParamHeader> BuildParamHeaders(ParameterSet set, ParamLocation location)
  {
    foreach (Parameter p in set)
    {
      var bip = (BuiltInParameter)p.Id.IntOrLong();
      string group = LabelUtils.GetLabelForGroup(p.Definition.GetGroupTypeId());
      string name = Name(p, bip);
      // Only double parameters carry a forge data type id as display units; integer, string and
      // ElementId ones keep an empty string.
      var displayUnits = string.Empty;
      if (p.StorageType == StorageType.Double)
      {
        displayUnits = ParameterUtilsAc.GetParameterTypeForgeId(p.Definition).TypeId;
      }

      bool isReadOnly = p.IsReadOnly;
      // ElementId parameters are always marked read-only, whatever Revit reports.
      if (p.StorageType == StorageType.ElementId) isReadOnly = true;

      IParamHeader header;
      if (p.IsShared)
        header = new RevitSharedParamHeader(doc, exe, location, group, name, p.GUID, isReadOnly,
          displayUnits,
          p.StorageType.ToString());
      else
        header = new RevitBuiltInParamHeader(doc, exe, location, group, name, bip, isReadOnly, displayUnits,
          p.StorageType.ToString());
      yield return header;
    }
  }


  IEnumerable<IParamHeader> ListCalculatedParamHeaders()
  {
    foreach (var paramName in ParametersConstants.All.Keys)
    {
      yield return new CalculetedParamHeader(doc, exe, paramName);
    }
  }

  private string Name(Parameter p, BuiltInParameter id)
  {
    string name = string.Empty;
    // Same rule as in RevitParameterExtractor: built-in parameters get Revit's localized label,
    // others the definition name.
    if (p.Definition is InternalDefinition definition && definition.BuiltInParameter != BuiltInParameter.INVALID)
      name = LabelUtils.GetLabelFor(id);
    else name = p.Definition.Name;
    return name;
  }
}

/// <summary>
/// Headers are equal only by UniqueId, and a null on either side, even both, compares unequal.
/// </summary>
class ParamHeaderComparer : IEqualityComparer<IParamHeader>
{
  public bool Equals(IParamHeader x, IParamHeader y)
  {
    if (x == null || y == null) return false;
    return x.UniqueId == y.UniqueId;
  }

  public int GetHashCode(IParamHeader obj)
  {
    return obj.UniqueId.GetHashCode();
  }
}
