using System.Runtime.Serialization;

namespace EvdaVia.DynamicObjects
{
    /// <summary>
    /// An instance of a dynamic class, such as the parameters of a view.
    /// </summary>
    [DataContract]
    public class SwQtDynamicDataVariable : SwQtDynamicObject
    {
        public SwQtDynamicDataVariable(SwQtDynamicClass dynamicClass)
        {
            foreach (SwQtDynamicPropertyInstance prop in dynamicClass.Properties)
            {
                Properties.Add(new SwQtDynamicPropertyInstance { Name = prop.Name, Value = prop.Value });
            }
        }
    }
}
