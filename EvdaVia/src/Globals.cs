/*
 * Flattens an exception into one multi-line text block for error logging.
 */
using System;

namespace EvdaVia {
    public class Globals {
        ///********************************************************************
        ///
        /// this function accepts an exception and parses out all relevant
        /// information in preparation to send it to an error log
        /// 
        ///********************************************************************/
        public static string ReturnExceptionFullMessage(Exception ex, string strMethodName = "")
        {
            // The result starts with a fixed header and appends, each on a new line, the method
            // name, message, source and stack trace when non-empty, then the same three fields for
            // the first inner exception only; deeper inner exceptions are not included.
            string strReturn = "";
            try {
                // The header is assigned before ex is touched, so a null ex still returns the
                // header plus the method name, the NullReferenceException being swallowed by the
                // catch.
                strReturn = "Error Message:";
                if (!String.IsNullOrEmpty(strMethodName)) strReturn += Environment.NewLine + strMethodName;
                if (!String.IsNullOrEmpty(ex.Message)) strReturn += Environment.NewLine + ex.Message;
                if (!String.IsNullOrEmpty(ex.Source)) strReturn += Environment.NewLine + "Source:" + Environment.NewLine + ex.Source;
                if (!String.IsNullOrEmpty(ex.StackTrace)) strReturn += Environment.NewLine + "Stack Trace:" + Environment.NewLine + ex.StackTrace;
                if (ex.InnerException != null) {
                    strReturn += Environment.NewLine + Environment.NewLine + "INNER EXCEPTION:";
                    if (!String.IsNullOrEmpty(ex.InnerException.Message)) strReturn += Environment.NewLine + ex.InnerException.Message;
                    if (!String.IsNullOrEmpty(ex.InnerException.Source)) strReturn += Environment.NewLine + "Source:" + Environment.NewLine + ex.InnerException.Source;
                    if (!String.IsNullOrEmpty(ex.InnerException.StackTrace)) strReturn += Environment.NewLine + "Stack Trace:" + Environment.NewLine + ex.InnerException.StackTrace;
                }
            }
            catch (Exception) {
            }
            return strReturn;
        }
    }
}
