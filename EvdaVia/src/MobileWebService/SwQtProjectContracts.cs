/*
 * Data contracts for browsing projects: a searchable project list, each project's project and
 * network trees of nodes with categorized properties and child nodes, searchable file lists with
 * per-file properties, and one downloaded file's bytes. The list, graph and file replies each
 * carry an ErrorMessage beside their data, and the two ContainsText methods let a caller filter
 * lists by a search text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvdaVia.MobileWebService
{
    /// <summary>
    /// One named property of a project node or a file.
    /// </summary>
    [DataContract]
    public class SwQtProperties
    {
        [DataMember]
        public string PropertyCategory { get; set; } = string.Empty;
        [DataMember]
        public string PropertyName { get; set; } = string.Empty;
        [DataMember]
        public string PropertyValue { get; set; } = string.Empty;
    }

    [DataContract]
    public class SwQtProjectItem
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; } = string.Empty;
        [DataMember]
        public string Type { get; set; } = string.Empty;
        [DataMember]
        public string Status { get; set; } = string.Empty;
        [DataMember]
        public string JobQuote { get; set; } = string.Empty;
        [DataMember]
        public bool ViewProjectTree { get; set; }
        [DataMember]
        public bool ViewNetworkTree { get; set; }

        /// <summary>
        /// True when the name, type, status or job/quote holds the text, ignoring case.
        /// </summary>
        public bool ContainsText(string strText)
        {
            // The fields are joined with "\n" so a match cannot span two fields: Name "ab" and
            // Type "cd" do not match "bc", since the joined text is "ab\ncd". A null field adds
            // nothing to the joined text, and an empty search text matches every item.
            return (Name + "\n" + Type + "\n" + Status + "\n" + JobQuote).IndexOf(strText, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    [DataContract]
    public class SwQtProjectListContract
    {
        [DataMember]
        public List<SwQtProjectItem> ProjectList { get; set; } = new List<SwQtProjectItem>();
        [DataMember]
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// A node of a project or network tree. Parent is not sent: the client rebuilds it from
    /// Children.
    /// </summary>
    [DataContract]
    public class SwQtProjectGraphNodeContract
    {
        [DataMember]
        public int Qtnid { get; set; }
        [DataMember]
        public int ProjectId { get; set; }
        /// <summary>
        /// Unlike the other strings here, Name has no empty default and stays null until set.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ImageFileName { get; set; } = string.Empty;
        [DataMember]
        public int FileCount { get; set; }
        [DataMember]
        public List<SwQtProperties> Properties { get; set; } = new List<SwQtProperties>();
        [DataMember]
        public List<SwQtProjectGraphNodeContract> Children { get; set; } = new List<SwQtProjectGraphNodeContract>();

        /// <summary>
        /// Without [DataMember] the serializer skips this property, so the sent tree holds no
        /// back-links and a received node has Parent null until it is set.
        /// </summary>
        public SwQtProjectGraphNodeContract Parent { get; set; }
    }

    [DataContract]
    public class SwQtProjectGraphContract
    {
        /// <summary>
        /// Either root is null until set; no default node is created.
        /// </summary>
        [DataMember]
        public SwQtProjectGraphNodeContract ProjectTreeRoot { get; set; }
        [DataMember]
        public SwQtProjectGraphNodeContract NetworkTreeRoot { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; } = string.Empty;
    }

    [DataContract]
    public class SwQtFileItem
    {
        [DataMember]
        public int FileId { get; set; }
        [DataMember]
        public string FileName { get; set; } = string.Empty;
        [DataMember]
        public string FileSizeFormatted { get; set; } = string.Empty;
        [DataMember]
        public DateTime FileLastModified { get; set; }
        [DataMember]
        public List<SwQtProperties> FileProperties { get; set; } = new List<SwQtProperties>();

        /// <summary>
        /// True when the file name holds the text, ignoring case.
        /// </summary>
        public bool ContainsText(string strText)
        {
            // An empty search text matches every file, and "report" matches "Q3-Report.pdf"
            // because case is ignored.
            return FileName.IndexOf(strText, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    [DataContract]
    public class SwQtFileListContract
    {
        [DataMember]
        public List<SwQtFileItem> FileList { get; set; } = new List<SwQtFileItem>();
        [DataMember]
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// A downloaded file: its name, bytes and MIME type, or the error.
    /// </summary>
    [DataContract]
    public class SwQtFileData
    {
        [DataMember]
        public string FileName { get; set; } = string.Empty;
        /// <summary>
        /// Data has no default and stays null until set, unlike the string fields.
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }
        [DataMember]
        public string MimeType { get; set; } = string.Empty;
        [DataMember]
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
