// Stands in for Syncfusion.Maui.Core.Localization's LocalizationResourceAccessor: the resource manager a control's
// localized strings come from (the app may set its own), the culture they are looked up in, and the lookup.
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Syncfusion.Maui.Core.Localization
{
    public class LocalizationResourceAccessor
    {
        /// <summary>
        /// Gets or sets the resources strings are looked up in; null while there are none.
        /// </summary>
        public static ResourceManager? ResourceManager { get; set; }

        /// <summary>
        /// Gets or sets the culture strings are looked up in.
        /// </summary>
        public static CultureInfo? Culture { get; set; }

        /// <summary>
        /// Uses the calling assembly's resources of the given base name, when it has them and no resources were set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeDefaultResource(string baseName)
        {
            var assembly = Assembly.GetCallingAssembly();
            if (ResourceManager == null && assembly.GetManifestResourceNames().Contains(baseName + ".resources"))
            {
                ResourceManager = new ResourceManager(baseName, assembly);
            }
        }

        /// <summary>
        /// Gets the string of the key in <see cref="Culture"/>; null when the resources lack it.
        /// </summary>
        public static string? GetString(string key)
        {
            try
            {
                return ResourceManager?.GetString(key, Culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
