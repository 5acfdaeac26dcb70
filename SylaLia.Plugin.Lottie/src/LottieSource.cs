/*
 * Describes an animation by a required non-blank Value and fixed 512 by 512 dimensions; subclasses
 * override GetAnimation to build the native drawable.
 */
using Com.Aghajari.Rlottie;

namespace SylaLia.Plugin.Lottie
{
    public class LottieSource
    {
        string value;
        ushort width = 512, height = 512;

        protected internal LottieSource()
        {
        }

        public string Value
        {
            get => value;
            protected internal set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw ExceptionHelper.EmptySourceValue;

                this.value = value;
            }
        }

        /// <summary>
        /// No setter exists, so Width and Height stay 512 for every instance.
        /// </summary>
        public ushort Width
        {
            get => width;
        }

        public ushort Height
        {
            get => height;
        }

        public override string ToString() => Value;

        /// <summary>
        /// Subclasses without an override throw here, naming their runtime type.
        /// </summary>
        internal virtual AXrLottieDrawable GetAnimation() => throw ExceptionHelper.SourceNotSupported(this);
    }
}
