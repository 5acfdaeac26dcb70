/*
 * Platform locale access: reading the current culture and country code, setting a culture,
 * checking the app's cultures against the Info.plist, and testing emoji glyph support.
 */
using System.Collections.Generic;
using System.Globalization;

namespace SylaLia.V2.Services.PlatformServices
{
    public interface IPlatformLocaleService
    {
        string GetCurrentCultureInfo();
        string GetCountryCode();
        void SetCulture(string cultureName);

        /// <param name="cultures">All culture used in app</param>
        void CheckCulturesOnInfoPlist(IEnumerable<CultureInfo> cultures);

        bool HasGlyph(string emoji);
    }
}
