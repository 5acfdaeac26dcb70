using System;
using Android.Runtime;

namespace SylaLia.Android.Renderers.Helpers
{
    /// <summary>
    /// Class to extend Java object functionality.
    /// </summary>
    internal static class JavaObjectExtensions
    {
        #region public methods

        /// <summary>
        /// Determine if the Java object is disposed.
        /// </summary>
        /// <returns><c>true</c>, if disposed, <c>false</c> otherwise.</returns>
        /// <param name="obj">Java object.</param>
        public static bool IsDisposed(this Java.Lang.Object obj)
        {
            // A zero handle means the managed wrapper no longer refers to a Java object. This
            // method does not check for null; IsAlive does.
            return obj.Handle == IntPtr.Zero;
        }

        /// <summary>
        /// Determine if the Java object is alive.
        /// </summary>
        /// <returns><c>true</c>, if alive, <c>false</c> otherwise.</returns>
        /// <param name="obj">Java object.</param>
        public static bool IsAlive(this Java.Lang.Object obj)
        {
            // A null object counts as not alive rather than throwing.
            if (obj == null)
            {
                return false;
            }

            return !obj.IsDisposed();
        }

        /// <summary>
        /// Determine if the Java object is disposed.
        /// </summary>
        /// <returns><c>true</c>, if disposed, <c>false</c> otherwise.</returns>
        /// <param name="obj">Java object.</param>
        public static bool IsDisposed(this IJavaObject obj)
        {
            // Same check as the Java.Lang.Object overload, for interface-typed references.
            return obj.Handle == IntPtr.Zero;
        }

        /// <summary>
        /// Determine if the Java object is alive.
        /// </summary>
        /// <returns><c>true</c>, if alive, <c>false</c> otherwise.</returns>
        /// <param name="obj">Java object.</param>
        public static bool IsAlive(this IJavaObject obj)
        {
            if (obj == null)
            {
                return false;
            }

            return !obj.IsDisposed();
        }

        #endregion
    }
}
