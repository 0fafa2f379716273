/*
 * One data row held as a name-to-object dictionary. GetValueForKey returns a value's string form,
 * or an empty string when the key is missing or its value is null.
 */
using System;
using System.Collections.Generic;

namespace StudioMobile.Helpers
{
    public class DynamicItem
    {
        public Dictionary<string, Object> Item = new Dictionary<string, Object> ();

        public string GetValueForKey (string strKey)
        {
            Object val = string.Empty;
            if (Item.ContainsKey (strKey) && Item.TryGetValue (strKey, out val))
                return val?.ToString () ?? "";
            return "";
        }
    }
}
