/*
 * Defines the result record the tool reports and persists it as JSON to one fixed file under the
 * user's local application data folder. Callers overwrite or delete that single file.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace getEvritraToken
{
    internal class ObjDef
    {
        /// <summary>
        /// Property names serialize as written, for example
        /// {"status":"OK","loginStatus":true,"token":"...","message":"OK"}.
        /// </summary>
        public class Output
        {
            public string status { get; set; }
            public bool loginStatus { get; set; }
            public string token { get; set; }
            public string message { get; set; }
        }

        private static string appDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// The path is built once, when the type is first used.
        /// </summary>
        private static string destFile = $@"{appDataLocal}\gt4t.net\User Data\Default\evritra.json";

        public static void Output2File(Output output)
        {
            var jsonObject = JObject.FromObject(output);

            var jsonString = jsonObject.ToString();
            // The file is replaced entirely on each call. The write throws if the folder does not
            // exist.
            File.WriteAllText(destFile, jsonString);
        }

        public static void RemoveFile()
        {
            if (File.Exists(destFile))
            {
                File.Delete(destFile);
            }
        }
    }
}
