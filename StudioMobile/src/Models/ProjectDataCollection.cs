using System;
using System.Collections.Generic;
using EvdaVia.MobileWebService;

namespace StudioMobile.Models
{
    /// <summary>
    /// The project list last retrieved from the server, and when (UTC).
    /// </summary>
    public class ProjectDataCollection
    {
        public List<SwQtProjectItem> ProjectList { get; set; } = new List<SwQtProjectItem>();

        public DateTime LastRetrieved { get; set; } = DateTime.MinValue;
    }
}
