/*
 * Passes a fixed font string to the generic CampusIcon base source.
 */
using IconFontHelper;

namespace SylaLia.Plugin.IconFont
{
    public class IconCampusSource : IconImageSource<CampusIcon>
    {
        public IconCampusSource() : base(@"selveliaBold")
        { }
    }
}
