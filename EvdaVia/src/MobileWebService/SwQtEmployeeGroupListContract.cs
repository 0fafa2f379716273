/*
 * Three nested data contracts: an account's employee groups, each with its id, name and employees,
 * plus an error text beside the list. Every string and list starts empty on a newly constructed
 * object. A deserializer that skips constructors may still leave them null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvdaVia.MobileWebService
{
    /// <summary>
    /// The employee groups of an account with their employees.
    /// </summary>
    [DataContract]
    public class SwQtEmployeeGroupListContract
    {
        [DataMember]
        public List<SwQtEmployeeGroupContract> EmployeeGroups { get; set; } = new List<SwQtEmployeeGroupContract>();
        /// <summary>
        /// Empty on a new object; nothing in these types ties a non-empty message to an empty group
        /// list.
        /// </summary>
        [DataMember]
        public string ErrorMessage { get; set; } = string.Empty;
    }

    [DataContract]
    public class SwQtEmployeeGroupContract
    {
        [DataMember]
        public int GroupId { get; set; }
        [DataMember]
        public string GroupName { get; set; } = string.Empty;
        [DataMember]
        public List<SwQtEmployeeContract> EmployeeList { get; set; } = new List<SwQtEmployeeContract>();
    }

    [DataContract]
    public class SwQtEmployeeContract
    {
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public string FirstName { get; set; } = string.Empty;
        [DataMember]
        public string LastName { get; set; } = string.Empty;
    }
}
