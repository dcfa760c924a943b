/*
 * Treats two CategoryDto values as equal when their CategoryId matches and hashes by CategoryId
 * alone, so hashed collections using it keep one entry per category id.
 */
using Tallenex.ModelExporter.HardCore.CloudAPI.Data;
using System.Collections.Generic;

namespace Tallenex.Revit.Core.Services
{
    public class CategoryComparer : EqualityComparer<CategoryDto>
    {
        public override bool Equals(CategoryDto x, CategoryDto y)
        {
            if (x.CategoryId == y.CategoryId) return true;

            return false;
        }

        public override int GetHashCode(CategoryDto obj)
        {
            return obj.CategoryId.GetHashCode();
        }
    }
}
