/*
 * Wraps a CountryCode as a searchable entry for the country-code list.
 */
using SylaLia.Plugin.PhoneNumber;

namespace SylaLia.V2.ViewModels
{
    public class SelectableCountryCode : SearchableItem<CountryCode>
    {
        public SelectableCountryCode(CountryCode item)
            : base(item)
        {

        }
    }
}
