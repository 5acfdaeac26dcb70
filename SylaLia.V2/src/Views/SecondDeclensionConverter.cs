/*
 * Picks the localized noun form for an int count in the binding's culture. That culture's exact
 * name must appear among ILocaleService.AvailableCultures, so a name like "en-US" does not match
 * an entry "en". Only "en" and "ru" produce text; other cultures give an empty string. UpperCase
 * or LowerCase adjust the letter case.
 */
using System;
using System.Globalization;
using System.Linq;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Services;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
  public class SecondDeclensionConverter : IValueConverter
  {
    public bool UpperCase { get; set; }
    public bool LowerCase { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only a string target and a boxed int value are handled. Anything else, including long or
      // double, gives an empty string.
      if (targetType != typeof(string))
        return string.Empty;

      if (value.GetType() != typeof(int))
        return string.Empty;

      int val = (int)value;
      var str = val.ToString();
      var actualCulture =
        CompositionRoot
          .Resolve<ILocaleService>()
          .AvailableCultures
          .FirstOrDefault(c => c.Name == culture.Name);

      if (actualCulture.IsDefault()) 
        return string.Empty;

      // UpperCase wins when both flags are set.
      string result(string pluralCase) => UpperCase ? pluralCase.ToUpper() : LowerCase ? pluralCase.ToLower() : pluralCase;

      if (actualCulture.Name == "en")
      {
        // Only 1 takes the singular; 0, 2 and negative counts take SecondDecPl0.
        return val != 1 ? result(Localize.SecondDecPl0) : result(Localize.SecondDec);
      }

      if (actualCulture.Name == "ru")
      {
        // Chooses the form by the last digit, except that values ending in 11 to 14 take the
        // genitive plural.
        if (str.EndsWith("11") || str.EndsWith("12") || str.EndsWith("13") || str.EndsWith("14"))
          return result(Localize.SecondDecPl0);
        // Reached only outside the 11–14 endings. So 25 and 110 give SecondDecPl0, 22 gives
        // SecondDecPl2, 21 gives SecondDec, and 111 was already caught above.
        if (str.EndsWith("0") || str.EndsWith("5") || str.EndsWith("6") || str.EndsWith("7") || str.EndsWith("8") || str.EndsWith("9"))
          return result(Localize.SecondDecPl0);
        if (str.EndsWith("2") || str.EndsWith("3") || str.EndsWith("4"))
          return result(Localize.SecondDecPl2);
        if (str.EndsWith("1"))
          return result(Localize.SecondDec);
        return string.Empty;
      }

      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
  }
}
