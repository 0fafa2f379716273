/*
 * An entry for search input that adds nothing to SwEntry's behaviour.
 */
using Xamarin.Forms;

namespace StudioMobile {
    public class SwSearchEntry : SwEntry {
        public SwSearchEntry() : base() {
        }
    }
}
