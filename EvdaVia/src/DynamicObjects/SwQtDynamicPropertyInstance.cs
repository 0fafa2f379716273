using System.Runtime.Serialization;

namespace EvdaVia.DynamicObjects
{
    /// <summary>
    /// One named value of a dynamic object, such as one column of a returned row.
    /// </summary>
    [DataContract]
    public class SwQtDynamicPropertyInstance
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }

        public object GetValue()
        {
            return Value;
        }
    }
}
