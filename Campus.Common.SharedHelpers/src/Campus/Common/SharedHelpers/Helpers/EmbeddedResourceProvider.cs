using System;
using System.IO;
using System.Linq;

namespace Campus.Common.SharedHelpers.Helpers
{
    public static class EmbeddedResourceProvider
    {
        /// <summary>
        /// Reads a text resource embedded in the anchor type's assembly, found by the end of its name;
        /// null when there is none.
        /// </summary>
        public static string LoadTextFile(string name, Type anchor)
        {
            var assembly = anchor.Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(x => x == name || x.EndsWith("." + name));
            if (resource == null)
            {
                return null;
            }

            using var reader = new StreamReader(assembly.GetManifestResourceStream(resource)!);
            return reader.ReadToEnd();
        }
    }
}
