/*
 * Builds export parameter headers for a Revit document through the IParameterExtractor contract.
 * The constructor fills AllParamHeaders once: first one calculated header per key of
 * ParametersConstants.All, then every parameter found on the document's InsertableObject elements,
 * all at type location. ParameterHeaders instead works per request. It resolves the given guids to
 * elements, reads the type and then the instance parameters of one element per category, and
 * returns the headers gathered in a map keyed by UniqueId. AsyncParameterHeaders runs that same
 * work through the injected executor.
 */
#pragma warning disable CS0612
using Tallenex.CollectionExtensions;
using Tallenex.ElementUtils;
using Tallenex.ModelExporter.HardCore.Constants;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.Core.ParamHeaders;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Services
{
  /// <summary>
  /// Класс предоставляет параметры для экспорта модели в Bim-Cloud
  /// </summary>
  [Obsolete("Use RevitQuickParameterExtractor")]
  public class RevitParameterExtractor : IParameterExtractor
  {
    private readonly Document doc;
    private IAsyncExecutor exe;
    private Dictionary<string,IParamHeader> allParamHeaders;
    public Dictionary<string,IParamHeader> AllParamHeaders => allParamHeaders;
    [Obsolete("Use RevitQuickParameterExtractor")]
    public RevitParameterExtractor(Document doc, IAsyncExecutor exe)
    {
      
      this.exe = exe;
      this.doc = doc;
      allParamHeaders = new Dictionary<string,IParamHeader>(50);
      // Calculated headers go in first. Their UniqueIds end in "_calculate", so no type-object
      // header shares one.
      ListCalculatedParamHeaders().ToList().ForEach(x=>allParamHeaders.Add(x.UniqueId,x));
      GetTypeParameterList().ForEach(x=>allParamHeaders.Add(x.UniqueId,x));
    }
    public async Task<IParamHeader[]> AsyncParameterHeaders(string[] guids)
    {
      // Delegates to ParameterHeaders through the executor, so the Revit API calls run wherever
      // that executor schedules them.
      return await exe.Run(()=>ParameterHeaders(guids));
    }

    public  IParamHeader[] ParameterHeaders(string[] guids)
    {
      // Keyed by header UniqueId; only the values are returned.
      Dictionary<string,IParamHeader> map = new(100);
      IEnumerable<Element> instances = guids.Select(guid=>doc.GetElement(guid)).Where(x=>x!=null);
      // Only the first element of each category is read, so parameters that other elements of that
      // category alone carry are missed. A guid that resolves to no element is skipped.
      var els = instances.DistinctByExt(x=>x.Category.Id.IntOrLong());
      foreach (var el in els)
      {
        // The type element is read before the instance, so where both give a header with the same
        // UniqueId, the type-location one is the one kept. An element with no type gives only its
        // own headers.
        Element typeEl = doc.GetElement(el.GetTypeId());
        if (typeEl != null) ExtractParamHeaders(typeEl,ParamLocation.type,map);
        ExtractParamHeaders(el,ParamLocation.element, map);
      }
      return map.Values.ToArray();
    }



    #region COMMON CODE
    void ExtractParamHeaders(Element element, ParamLocation location,Dictionary<string,IParamHeader> cache)
    {
      foreach (Parameter param in element.Parameters)
      {
        // Built-in parameters carry negative ids equal to their BuiltInParameter value; the cast
        // value feeds the label lookup and the built-in header.
        var bip = (BuiltInParameter)param.Id.IntOrLong();
        string groupName = LabelUtils.GetLabelForGroup(param.Definition.GetGroupTypeId());
        string name = GetName(param, bip);
        IParamHeader header;
        
        // Shared parameters are identified by GUID and others by the cast built-in id; either
        // header is read-only when the parameter is read-only or not user-modifiable, and carries
        // the forge type id of the parameter's data type.
        if(param.IsShared)
          header= new RevitSharedParamHeader(doc, exe, location, groupName, name, param.GUID, param.IsReadOnly ||  !param.UserModifiable,ParameterUtilsAc.GetParameterTypeForgeId(param.Definition).TypeId,param.StorageType.ToString());
        else
          header=new RevitBuiltInParamHeader(doc, exe, location, groupName, name, bip, param.IsReadOnly ||  !param.UserModifiable,ParameterUtilsAc.GetParameterTypeForgeId(param.Definition).TypeId,param.StorageType.ToString());
        // Tests existing values with the header's own equality, not the UniqueId key, before
        // adding under its UniqueId.
        if(!cache.Values.Contains(header))
        {
          cache.Add(header.UniqueId,header);
        }
      }
    }
    private string GetName(Parameter p,BuiltInParameter id)
    {
      string name=string.Empty;
      // Built-in parameters get Revit's localized label for the cast id; project and shared
      // parameters fall back to the definition name.
      if (p.Definition is InternalDefinition definition && definition.BuiltInParameter!=BuiltInParameter.INVALID)
        name=LabelUtils.GetLabelFor(id);
      else name=p.Definition.Name;
      return name;
    }

    IEnumerable<IParamHeader> ListCalculatedParamHeaders()
    {
      // Yields lazily, so each enumeration builds new header objects.
      foreach (var paramName in ParametersConstants.All.Keys)
      {
        yield return new CalculetedParamHeader(doc, exe, paramName);
      }
    }

    List<IParamHeader> GetTypeParameterList()
    {
      List<IParamHeader> headers = new List<IParamHeader>();
      FilteredElementCollector typeCollector = new FilteredElementCollector(doc);
      // Takes every element the InsertableObject class filter passes in the whole document, not
      // only the types of requested elements.
      var ids = typeCollector.WherePasses(new ElementClassFilter(typeof(InsertableObject))).ToElementIds();
      foreach (var id in ids)
      {
        InsertableObject el = doc.GetElement(id) as InsertableObject;
        foreach (Parameter param in el.Parameters)
        {
          var bip = (BuiltInParameter) param.Id.IntOrLong();
          string groupName = LabelUtils.GetLabelForGroup(param.Definition.GetGroupTypeId());
          string name = GetName(param,bip);


          // Unlike ExtractParamHeaders, every parameter here becomes a built-in header at type
          // location, and it is read-only only when IsReadOnly says so.
          var header =
            new RevitBuiltInParamHeader(doc, exe, ParamLocation.type, groupName,name,
              bip,param.IsReadOnly,ParameterUtilsAc.GetParameterTypeForgeId(param.Definition).TypeId,param.StorageType.ToString() );
          // List.Contains relies on the header's equality, so a parameter repeated across many
          // types is kept once before the constructor keys it by UniqueId.
          if (!headers.Contains(header))
          {
            headers.Add(header);
          }
        }
      }

      return headers;
    }
    #endregion
  }
}
#pragma warning restore CS0612
