/*
 * Looks up the entry just before this navigation page in its navigation stack.
 */
using System;


namespace Xamarin.Forms
{
    public class SwNavigationPage : NavigationPage
    {
        public SwContentPage GetPreviousPage()
        {
            int nPageIndex = -1;

            // The loop skips the last entry, and index 0 gives no result, so a page that is first,
            // last or absent returns null.
            for (int i = 0; i < this.Navigation.NavigationStack.Count - 1; i++)
            {
                if (this.Navigation.NavigationStack[i].Equals(this))
                {
                    nPageIndex = i;
                    break;
                }
            }

            if (nPageIndex > 0)
            {
                return (SwContentPage)this.Navigation.NavigationStack[nPageIndex - 1];
            }
            
            return null;
        }
    }
}
