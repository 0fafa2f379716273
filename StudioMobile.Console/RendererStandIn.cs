/*
 * Plays the part of the platform's renderers for the app on the console. Enable walks an element
 * tree, marking each visual element rendered through DispatcherStandIn.Shown (which also releases
 * the dispatcher work parked for it), and Hook adds handlers so tables, lists, cells, navigation
 * pages and tabbed pages re-run Enable on what they add later. Page changes send Disappearing to
 * the old page and Appearing to the new one, but only while the container is on screen. Alerts and
 * action sheets arrive through MessagingCenter and stay in Dialogs, their tasks pending, until
 * Answer or CancelTopDialog sets a result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

// Stand-in for the Xamarin.Forms Android renderers' part: every page and element shown is marked
// rendered (IsPlatformEnabled, without which alerts stay parked), pages get Appearing/Disappearing
// as the main page changes, navigation pages push and pop and tabs change, and the alerts and
// action sheets the app shows are held until answered, as Android's dialogs are.
namespace StudioMobile.ConsoleHost
{
    internal static class RendererStandIn
    {
        static readonly object Subscriber = new object();
        /// <summary>
        /// Weak keys let hooked elements be collected; the table makes Hook add each element's
        /// handlers once, although Enable walks the same tree again whenever a model or collection
        /// changes.
        /// </summary>
        static readonly ConditionalWeakTable<Element, object> Hooked = new ConditionalWeakTable<Element, object>();
        /// <summary>
        /// Holds AlertArguments and ActionSheetArguments in the order they arrived, so the last one
        /// is the topmost; every reader and writer takes its lock.
        /// </summary>
        static readonly List<object> Dialogs = new List<object>();

        internal static void SubscribeToDialogs()
        {
            // Queues each dialog instead of showing it; the page's DisplayAlert or
            // DisplayActionSheet task waits until Answer or CancelTopDialog sets its result.
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => AddDialog(args));
        }

        internal static void Attach(Application app)
        {
            lock (Dialogs)
            {
                // Dialogs left over from a replaced app are dropped.
                Dialogs.Clear();
            }
            app.DescendantAdded += (s, e) => Enable(e.Element);
            app.PropertyChanging += (s, e) =>
            {
                // PropertyChanging fires before MainPage is replaced, so app.MainPage is still the
                // old page here; PropertyChanged below then shows the new one.
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    app.MainPage?.SendDisappearing();
                }
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(app.MainPage);
                }
            };
            // The main page set before Attach gets no change event, so it is shown here.
            Show(app.MainPage);
        }

        /// <summary>
        /// Marks the element and everything under it rendered, and follows later changes of its
        /// tables, lists, cells, navigation and tabs.
        /// </summary>
        internal static void Enable(Element element)
        {
            if (element == null)
            {
                return;
            }
            // Shown sets IsPlatformEnabled, so each element's waiting work is posted only the
            // first time it is enabled.
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                DispatcherStandIn.Shown(visual);
            }
            Hook(element);
            foreach (Element child in ScreenText.Children(element).ToList())
            {
                Enable(child);
            }
        }

        static void Show(Page page)
        {
            Enable(page);
            page?.SendAppearing();
        }

        static void Hook(Element element)
        {
            // Only these containers add children after they are first shown; other elements need
            // no handlers.
            bool blnFollowed = element is TableView || element is ListView || element is ViewCell || element is NavigationPage || element is MultiPage<Page>;
            if (!blnFollowed || Hooked.TryGetValue(element, out _))
            {
                return;
            }
            Hooked.Add(element, null);
            switch (element)
            {
                case TableView table:
                    ((ITableViewController)table).ModelChanged += (s, e) => Enable(table);
                    break;
                case ListView list:
                    list.TemplatedItems.CollectionChanged += (s, e) => Enable(list);
                    break;
                case ViewCell cell:
                    cell.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(ViewCell.View))
                        {
                            Enable(cell.View);
                        }
                    };
                    break;
                case NavigationPage nav:
                    nav.Pushed += (s, e) =>
                    {
                        // Pushed fires after the push, so the page below the new top is second to
                        // last. With stack A, B and a push of C it is A, B, C: B disappears and C
                        // appears; a lone page has nothing below it.
                        IReadOnlyList<Page> stack = nav.Navigation.NavigationStack;
                        SwitchPage(nav, stack.Count > 1 ? stack[stack.Count - 2] : null, e.Page);
                    };
                    // e.Page is the page removed; CurrentPage is the one now revealed.
                    nav.Popped += (s, e) => SwitchPage(nav, e.Page, nav.CurrentPage);
                    nav.PoppedToRoot += (s, e) =>
                    {
                        // Every popped page disappears before the root is shown again.
                        foreach (Page popped in ((PoppedToRootEventArgs)e).PoppedPages)
                        {
                            SwitchPage(nav, popped, null);
                        }
                        SwitchPage(nav, null, nav.CurrentPage);
                    };
                    break;
                case MultiPage<Page> tabs:
                    tabs.PropertyChanging += (s, e) =>
                    {
                        // Fires before CurrentPage changes, so tabs.CurrentPage is still the tab
                        // being left; CurrentPageChanged then shows the new one.
                        if (e.PropertyName == nameof(MultiPage<Page>.CurrentPage))
                        {
                            SwitchPage(tabs, tabs.CurrentPage, null);
                        }
                    };
                    tabs.CurrentPageChanged += (s, e) => SwitchPage(tabs, null, tabs.CurrentPage);
                    break;
            }
        }

        static void SwitchPage(Page container, Page from, Page to)
        {
            // Changes inside a container that is not on screen send neither Disappearing nor
            // Appearing.
            if (!IsOnScreen(container))
            {
                return;
            }
            from?.SendDisappearing();
            if (to != null)
            {
                Show(to);
            }
        }

        /// <summary>
        /// True when the page is the main page or the current page of containers up to it.
        /// </summary>
        static bool IsOnScreen(Page page)
        {
            // Walks up parents. A page that is the current page of a NavigationPage, itself the
            // current tab of the main TabbedPage, gives true; a non-current page, a null parent or
            // any other parent gives false.
            while (true)
            {
                switch (page.Parent)
                {
                    case Application app:
                        return app.MainPage == page;
                    case IPageContainer<Page> container when container.CurrentPage == page:
                        page = (Page)container;
                        break;
                    default:
                        return false;
                }
            }
        }

        #region Dialogs

        static void AddDialog(object args)
        {
            lock (Dialogs)
            {
                Dialogs.Add(args);
            }
        }

        internal static bool HasDialog
        {
            get
            {
                lock (Dialogs)
                {
                    return Dialogs.Count > 0;
                }
            }
        }

        /// <summary>
        /// The open dialogs as screen lines, the topmost last.
        /// </summary>
        internal static IEnumerable<string> DialogLines()
        {
            lock (Dialogs)
            {
                // ToList builds the lines inside the lock, so they do not change with later
                // dialogs.
                return Dialogs.Select(d => d is AlertArguments a
                    ? $"[alert] {TitleAndMessage(a.Title, a.Message)}{Buttons(new[] { a.Accept, a.Cancel })}"
                    : $"[sheet] {TitleAndMessage(((ActionSheetArguments)d).Title, null)}{Buttons(SheetButtons((ActionSheetArguments)d))}").ToList();
            }
        }

        /// <summary>
        /// Presses the button on the topmost dialog that has it; false when none has.
        /// </summary>
        internal static bool Answer(string strButton)
        {
            object dialog;
            lock (Dialogs)
            {
                // Searches from the topmost dialog down. An alert matches its Accept or Cancel
                // text; a sheet matches any button, its Destruction or its Cancel. With no match
                // dialog is null, and removing null leaves the list as it was.
                dialog = Dialogs.LastOrDefault(d => d is AlertArguments a ? strButton == a.Accept || strButton == a.Cancel : SheetButtons((ActionSheetArguments)d).Contains(strButton));
                Dialogs.Remove(dialog);
            }
            if (dialog is AlertArguments alert)
            {
                // The alert's result is true only for the Accept text: answering No to an alert
                // with Yes and No gives false.
                alert.SetResult(strButton == alert.Accept);
            }
            else if (dialog is ActionSheetArguments sheet)
            {
                sheet.SetResult(strButton);
            }
            return dialog != null;
        }

        /// <summary>
        /// The back button cancels the topmost dialog, as on Android; false when none is open.
        /// </summary>
        internal static bool CancelTopDialog()
        {
            object dialog;
            lock (Dialogs)
            {
                // An alert cancelled this way gets false, and a sheet gets null.
                dialog = Dialogs.LastOrDefault();
                Dialogs.Remove(dialog);
            }
            (dialog as AlertArguments)?.SetResult(false);
            (dialog as ActionSheetArguments)?.SetResult(null);
            return dialog != null;
        }

        static IEnumerable<string> SheetButtons(ActionSheetArguments sheet)
        {
            return (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel });
        }

        static string TitleAndMessage(string strTitle, string strMessage)
        {
            // Title "Error" and message "No network" give "Error: No network"; with only one of
            // them, that one is used alone.
            string strText = string.IsNullOrEmpty(strTitle) ? strMessage : (string.IsNullOrEmpty(strMessage) ? strTitle : $"{strTitle}: {strMessage}");
            return ScreenText.Flat(strText);
        }

        static string Buttons(IEnumerable<string> buttons)
        {
            // Null buttons are left out: OK and a null cancel give " [OK]".
            return string.Concat(buttons.Where(b => b != null).Select(b => $" [{b}]"));
        }

        #endregion
    }
}
