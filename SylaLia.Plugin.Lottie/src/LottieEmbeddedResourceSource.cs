/*
 * Loads Lottie JSON text from an embedded resource found through TypeFromAssembly and builds the
 * native drawable at the base Width and Height.
 */
using Com.Aghajari.Rlottie;
using Helpers = Campus.Common.SharedHelpers.Helpers;

namespace SylaLia.Plugin.Lottie
{
    public class LottieEmbeddedResourceSource : LottieSource
    {
        /// <summary>
        /// Aliases Value, so a blank name throws through its setter.
        /// </summary>
        public string ResourceName
        {
            get => Value;
            set => Value = value;
        }

        public object TypeFromAssembly { get; set; }

        internal override AXrLottieDrawable GetAnimation() =>
            AXrLottie.CreateFromJson(Helpers.EmbeddedResourceProvider.LoadTextFile(ResourceName, (System.Type)TypeFromAssembly)
                                    , ResourceName, Width, Height, true, false);

    }
}
