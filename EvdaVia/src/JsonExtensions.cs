/*
 * JObject helpers for reading a child object and checking that several keys exist.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace EvdaVia
{
    public  static class JsonExtensions
    {
        public static JObject GetChild(this JObject jParent, string strType)
        {
            // A child that is an array or a plain value makes the cast throw.
            return jParent[strType] != null ? (JObject)jParent[strType] : null;
        }

        public static bool HasTypes(this JObject jParent, List<string> listTypes)
        {
            Dictionary<string, bool> dictFieldsFound = new Dictionary<string, bool>();
            foreach (string strType in listTypes)
            {
                bool bType = jParent[strType] != null;
                // A duplicated name in listTypes makes Dictionary.Add throw; an empty list returns
                // true.
                dictFieldsFound.Add(strType, bType);
            }
            bool bMissingField = false;
            foreach (bool bTypeFound in dictFieldsFound.Values)
            {
                if (!bTypeFound)
                    bMissingField = true;
            }
            return !bMissingField;
        }
    }
}
