/*
 * Carries an error for the mobile web service as a data contract: a message for display, a
 * detailed message, technical data and two display flags. Constructors reset every field through
 * Initialize and then defer to the matching SetErrorAndSaveTechnical overload, while the public
 * overloads reset all but TechnicalData, so technical details gathered earlier survive a new error
 * message.
 */
using System.Runtime.Serialization;

namespace EvdaVia.MobileWebService
{
    [DataContract]
    public class SwQtMobileErrorMessage
    {
        private void Initialize(bool clearTechnical = true)
        {
            DetailedMessage = string.Empty;
            DisplayMessage = string.Empty;
            ShowErrorMessage = true;
            ShowGenericMessage = false;
            if (clearTechnical)
                TechnicalData = string.Empty;
        }

        public bool IsSet()
        {
            // Only DetailedMessage decides this, so the parameterless overload, which empties it,
            // makes IsSet false.
            return DetailedMessage != string.Empty;
        }

        public void SetErrorAndSaveTechnical()
        {
            Initialize(false);
        }

        public void SetErrorAndSaveTechnical(string strDisplayMessage)
        {
            Initialize(false);
            // ShowErrorMessage stays true from Initialize in this overload.
            DisplayMessage = strDisplayMessage;
            DetailedMessage = strDisplayMessage;
            ShowGenericMessage = false;
        }

        public void SetErrorAndSaveTechnical(string strDetailedMessage, string strDisplayMessage, bool showGeneric)
        {
            Initialize(false);
            DetailedMessage = strDetailedMessage;
            DisplayMessage = strDisplayMessage;
            ShowGenericMessage = showGeneric;
            // The error is shown only when it is not generic and there is display text; for
            // example showGeneric false with an empty display message gives false.
            ShowErrorMessage = !showGeneric && DisplayMessage != string.Empty;
        }

        [DataMember]
        public string DisplayMessage { get; set; } = string.Empty;
        [DataMember]
        public bool ShowErrorMessage { get; set; } = true;
        [DataMember]
        public string DetailedMessage { get; set; } = string.Empty;
        [DataMember]
        public string TechnicalData { get; set; } = string.Empty;

        [DataMember]
        public bool ShowGenericMessage { get; set; }

        public SwQtMobileErrorMessage()
        {
            Initialize();
        }

        public SwQtMobileErrorMessage(string strDisplayMessage)
        {
            Initialize();
            SetErrorAndSaveTechnical(strDisplayMessage);
        }

        public SwQtMobileErrorMessage(string strDetailedMessage, string strDisplayMessage, bool showGeneric)
        {
            Initialize();
            SetErrorAndSaveTechnical(strDetailedMessage, strDisplayMessage, showGeneric);
        }
    }
}
