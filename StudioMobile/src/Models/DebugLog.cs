using System;
using System.Collections.Generic;
using System.Linq;
using StudioMobile.Helpers;

namespace StudioMobile.Models
{
    /// <summary>
    /// One debug log line with the time it was added.
    /// </summary>
    public class LogRecord
    {
        public string RecordTimeStamp { get; }

        public string RecordInfo { get; }

        public LogRecord(string strInfo)
        {
            RecordTimeStamp = DateTime.UtcNow.ToString(GlobalFunctions.UtcDateFormat);
            RecordInfo = strInfo;
        }
    }

    /// <summary>
    /// The debug log of this run, kept in memory and sent along with each error report.
    /// </summary>
    public class DebugLog
    {
        private readonly List<LogRecord> listRecords = new List<LogRecord>();

        public void AddRecord(string strInfo)
        {
            AddRecord(new LogRecord(strInfo));
        }

        public void AddRecord(LogRecord record)
        {
            lock (listRecords)
            {
                listRecords.Add(record);
            }
        }

        public List<LogRecord> GetRecords()
        {
            lock (listRecords)
            {
                return listRecords.ToList();
            }
        }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, GetRecords().Select(o => o.RecordTimeStamp + " " + o.RecordInfo));
        }
    }
}
