using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace EvdaVia.DynamicObjects
{
    /// <summary>
    /// An object whose properties are known only at run time, such as one row of a query.
    /// </summary>
    [DataContract]
    public class SwQtDynamicObject
    {
        [DataMember]
        public List<SwQtDynamicPropertyInstance> Properties { get; set; } = new List<SwQtDynamicPropertyInstance>();

        /// <summary>
        /// Reads a property's value, null when there is no such property; writing an unknown
        /// name adds the property.
        /// </summary>
        public object this[string strName]
        {
            get { return Properties.FirstOrDefault(o => o.Name == strName)?.GetValue(); }
            set
            {
                SwQtDynamicPropertyInstance prop = Properties.FirstOrDefault(o => o.Name == strName);
                if (prop == null)
                    Properties.Add(new SwQtDynamicPropertyInstance { Name = strName, Value = value });
                else
                    prop.Value = value;
            }
        }
    }
}
