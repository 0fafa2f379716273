/*
 * Holds the host address and port number of the mobile web service.
 */
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    public class DataService
    {
        public string WebServiceAddress { get; set; }

        public int WebServicePort { get; set; }
    }

}
