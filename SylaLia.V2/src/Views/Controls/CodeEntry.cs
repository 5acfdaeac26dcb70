/*
 * Declares an Xamarin.Forms Entry subclass that adds no behaviour of its own.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class CodeEntry : Entry
    {
        public CodeEntry()
        {
        }
    }
}
