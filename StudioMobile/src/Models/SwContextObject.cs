using System.Collections.Generic;

namespace StudioMobile.Models
{
    /// <summary>
    /// Named objects a page keeps for itself and for the pages it opens.
    /// </summary>
    public class SwContextObject
    {
        private readonly Dictionary<string, object> dictObjects = new Dictionary<string, object>();

        /// <summary>
        /// Returns the default of T when nothing of that type is stored under the key.
        /// </summary>
        public T Get<T>(string strKey)
        {
            object value;
            return dictObjects.TryGetValue(strKey, out value) && value is T ? (T)value : default(T);
        }

        public void AddOrReplace<T>(string strKey, T value)
        {
            dictObjects[strKey] = value;
        }
    }
}
