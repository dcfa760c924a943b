/*
 * Compares Revit parameters by definition name alone, hashing that name and using 0 when it is
 * null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Services;

public class RevitParamNameComparer : IEqualityComparer<Parameter>
{
  public bool Equals(Parameter x, Parameter y)
  {
    return x.Definition.Name == y.Definition.Name;
  }

  public int GetHashCode(Parameter obj)
  {
    return obj.Definition.Name?.GetHashCode() ?? 0;
  }
}
