using System.Collections.Generic;
using System.Runtime.Serialization;
using EvdaVia.DynamicObjects;

namespace EvdaVia.MobileWebService
{
    /// <summary>
    /// The kind of error a service call ended with.
    /// </summary>
    public enum ErrorType
    {
        None,
        Exception
    }

    /// <summary>
    /// The error part of a service result; empty messages mean success.
    /// </summary>
    [DataContract]
    public class SwQtMobileServiceError
    {
        [DataMember]
        public ErrorType ErrorType { get; set; } = ErrorType.None;
        [DataMember]
        public string UserFriendlyMessage { get; set; } = string.Empty;
        [DataMember]
        public string DetailedErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// One set of rows returned by the service.
    /// </summary>
    [DataContract]
    public class SwQtMobileDataCollection
    {
        [DataMember]
        public List<SwQtDynamicObject> Data { get; set; } = new List<SwQtDynamicObject>();
    }

    /// <summary>
    /// The result of a data call: the returned row sets and the error, if any.
    /// </summary>
    [DataContract]
    public class SwQtMobileServiceResult
    {
        [DataMember]
        public List<SwQtMobileDataCollection> DataCollections { get; set; } = new List<SwQtMobileDataCollection>();
        [DataMember]
        public SwQtMobileServiceError ResultError { get; set; } = new SwQtMobileServiceError();
    }

    /// <summary>
    /// A Tz form: its layout as base64 JSON, or the error.
    /// </summary>
    [DataContract]
    public class SwQtTzMobileFormResponse
    {
        [DataMember]
        public string FormData { get; set; }
        [DataMember]
        public SwQtMobileServiceError ResultError { get; set; } = new SwQtMobileServiceError();
    }
}
