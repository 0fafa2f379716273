/*
 * Declares a WCF service contract with one request-reply operation that takes a form name and
 * customer account number and returns a string.
 */
using System.ServiceModel;

namespace EvdaVia.Tz
{
    #region Public Methods

    /// <summary>
    /// Interface IStudioTzWebFormService
    /// </summary>
    [ServiceContract]
    public interface IStudioTzWebFormService
    {
        #region Public Methods

        /// <summary>
        /// Declared without AsyncPattern, so this contract exposes one plain method rather than a
        /// Begin/End pair.
        /// </summary>
        [OperationContract]
        string GetTzForm(string strFormName, int intCustomerAccountNumber);

        #endregion Public Methods
    }

    #endregion Public Methods
}
