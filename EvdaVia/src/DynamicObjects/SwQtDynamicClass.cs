using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvdaVia.DynamicObjects
{
    /// <summary>
    /// Describes the properties of a dynamic object; SwQtDynamicDataVariable creates instances of
    /// it.
    /// </summary>
    [DataContract]
    public class SwQtDynamicClass
    {
        [DataMember]
        public List<SwQtDynamicPropertyInstance> Properties { get; set; } = new List<SwQtDynamicPropertyInstance>();

        /// <summary>
        /// Adds a property holding the default value of its type.
        /// </summary>
        public SwQtDynamicPropertyInstance CreateProperty<T>(string strName)
        {
            SwQtDynamicPropertyInstance prop = new SwQtDynamicPropertyInstance { Name = strName, Value = default(T) };
            Properties.Add(prop);
            return prop;
        }
    }
}
