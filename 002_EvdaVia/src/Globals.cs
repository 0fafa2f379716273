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
            string strReturn = "";
            try {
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
            catch (Exception ex1) {
                string strType = "";
                if (!String.IsNullOrEmpty(ex1.Message)) strType += ex1.Message;
                if (!String.IsNullOrEmpty(ex1.Source)) strType += Environment.NewLine + "Source:" + Environment.NewLine + ex1.Source;
                if (!String.IsNullOrEmpty(ex1.StackTrace)) strType += Environment.NewLine + "Stack Trace:" + Environment.NewLine + ex1.StackTrace;
            }
            return strReturn;
        }
    }
}
