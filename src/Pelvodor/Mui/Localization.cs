using System.Globalization;
using System.Resources;

namespace Tallenex.Pelvodor.Mui
{
    /// <summary>
    /// Texts shown to the user, from the library's string resources in the current UI culture.
    /// </summary>
    public static class Localization
    {
        private static readonly ResourceManager Strings =
            new ResourceManager("Tallenex.Revit.Core.Pelvodor.Mui.Strings", typeof(Localization).Assembly);

        public static string GetString(string key, string defaultValue)
        {
            return Strings.GetString(key, CultureInfo.CurrentUICulture) ?? defaultValue;
        }
    }
}
