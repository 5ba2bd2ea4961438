using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using VelmeLia.Database.Collections;

namespace VelmeLia.Database.Utils
{
    public static class DatabaseUtils
    {
        /// <summary>
        /// Reads the city list bundled in the assembly, so it works offline; returns null if the
        /// JSON is the literal null.
        /// </summary>
        public static List<Cidades> LoadCidades()
        {
            // Get the current executing assembly
            var assembly = Assembly.GetExecutingAssembly();

            // Load the JSON file from the embedded resource
            var jsonFile = "VelmeLia.Database.Assets.cidades.json";

            // Create a stream reader for the JSON file
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(jsonFile)))
            {
                // Deserialize the JSON data into a list of City objects
                return JsonConvert.DeserializeObject<List<Cidades>>(reader.ReadToEnd());
            }
        }
    }
}
