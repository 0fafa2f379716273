/*
 * Turns the page currently shown into plain text and a list of Shown records that commands can
 * search. CurrentPage follows page containers down to the visible page, and Render prints a
 * header, the tab strip, one line per Shown from Collect, an optional progress line and the lines
 * DialogLines returns. Collect clears the shared image counter and calls Walk, which skips hidden
 * elements, sends tables and list views to WalkCell, describes leaf controls through Describe and
 * recurses into everything else. A label placed right before a switch, or before an unnamed entry,
 * editor or picker, becomes that control's caption instead of its own line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

// Stand-in for the phone's screen: the current page put as text, one line per visible element, and
// the list of shown elements the commands look up by text, x:Name or caption.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// One element shown on the screen.
    /// </summary>
    internal sealed class Shown
    {
        /// <summary>
        /// One of "section", "label", "entry" (editors too), "button", "switch", "picker", "image",
        /// or the cell kind WalkCell is given ("cell" or "row").
        /// </summary>
        internal string Kind;
        internal string Name;
        internal string Caption;
        internal string Text;
        /// <summary>
        /// For a folded cell line this is the ViewCell's view, or the cell itself when there is no
        /// view.
        /// </summary>
        internal Element Element;
        internal Cell Cell;
        /// <summary>
        /// The TableView or ListView a cell item came from; it stays null outside cells.
        /// </summary>
        internal View Owner;
        /// <summary>
        /// What Render prints; null hides the record but keeps it searchable, as with labels folded
        /// into a cell line.
        /// </summary>
        internal string Line;
    }

    internal static class ScreenText
    {
        /// <summary>
        /// Numbers unnamed tappable images in walk order; Collect resets it, so "#1" is the first
        /// such image of the latest walk.
        /// </summary>
        static int _intTappableImages;

        /// <summary>
        /// The element's children as a renderer sees them: table cells, list rows, a cell's view, else
        /// its logical children.
        /// </summary>
        internal static IEnumerable<Element> Children(Element element)
        {
            // Tables yield the cells of all their sections in one flat sequence, not the sections
            // themselves.
            switch (element)
            {
                case TableView table:
                    return table.Root == null ? Enumerable.Empty<Element>() : table.Root.SelectMany(section => section);
                case ListView list:
                    return list.TemplatedItems.Cast<Element>();
                case ViewCell cell:
                    return cell.View == null ? Enumerable.Empty<Element>() : new Element[] { cell.View };
                default:
                    return ((IElementController)element).LogicalChildren;
            }
        }

        /// <summary>
        /// The page the user sees: inside navigation and tabbed pages, their current page.
        /// </summary>
        internal static Page CurrentPage(out MultiPage<Page> tabs)
        {
            tabs = null;
            Page page = Application.Current?.MainPage;
            // The loop stops at the first container without a current page. For TabbedPage →
            // NavigationPage → ContentPage, tabs becomes the TabbedPage, and the NavigationPage
            // step keeps it through the ?? fallback.
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                tabs = (page as MultiPage<Page>) ?? tabs;
                page = container.CurrentPage;
            }
            return page;
        }

        internal static string Render(string strOverlay)
        {
            StringBuilder sb = new StringBuilder();
            Page page = CurrentPage(out MultiPage<Page> tabs);
            if (page == null)
            {
                // A missing MainPage gives only this line, with no tabs, elements or overlay.
                return "[page] none\n";
            }
            string strTitle = string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title;
            sb.Append($"[page] {page.GetType().Name}{strTitle}\n");
            if (tabs != null)
            {
                // The selected tab is starred, for example "[tabs] Home | *Schedule* | More".
                sb.Append("[tabs] " + string.Join(" | ", tabs.Children.Select(t => t == tabs.CurrentPage ? $"*{t.Title}*" : t.Title)) + "\n");
            }
            // Records whose Line is null (labels folded into a cell line) are skipped here but
            // still returned by Collect.
            foreach (Shown shown in Collect(page).Where(s => s.Line != null))
            {
                sb.Append(shown.Line + "\n");
            }
            if (strOverlay != null)
            {
                sb.Append($"[progress] {strOverlay}\n");
            }
            foreach (string strLine in RendererStandIn.DialogLines())
            {
                sb.Append(strLine + "\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The visible elements of the page, in screen order.
        /// </summary>
        internal static List<Shown> Collect(Page page)
        {
            List<Shown> list = new List<Shown>();
            // Reset before each walk so image numbers restart and stay stable between renders of
            // the same page.
            _intTappableImages = 0;
            Walk(page, null, list);
            return list;
        }

        static void Walk(Element element, Label caption, List<Shown> list)
        {
            // A hidden element hides its whole subtree.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case TableView table:
                    // A null Root is treated as an empty table.
                    foreach (TableSection section in table.Root ?? new TableRoot())
                    {
                        if (!string.IsNullOrEmpty(section.Title))
                        {
                            list.Add(new Shown { Kind = "section", Text = section.Title, Element = table, Line = $"[section] {section.Title}" });
                        }
                        foreach (Cell cell in section)
                        {
                            WalkCell(cell, table, "cell", list);
                        }
                    }
                    return;
                case ListView listView:
                    foreach (Cell cell in listView.TemplatedItems)
                    {
                        WalkCell(cell, listView, "row", list);
                    }
                    return;
                case Label _:
                case Entry _:
                case Editor _:
                case Button _:
                case Switch _:
                case Picker _:
                case Image _:
                    // Describe returns null for an empty label or an unnamed image with no
                    // gesture, so these add nothing.
                    Shown shown = Describe(element, caption?.Text);
                    if (shown != null)
                    {
                        list.Add(shown);
                    }
                    return;
            }
            // Hidden children are removed before pairing, so a caption is matched against its
            // previous visible sibling.
            List<Element> children = Children(element).Where(c => !(c is VisualElement v) || v.IsVisible).ToList();
            for (int i = 0; i < children.Count; i++)
            {
                // The first child of a layout keeps the caption before the layout (a picker cell's).
                Label label = i > 0 ? children[i - 1] as Label : caption;
                Element next = i + 1 < children.Count ? children[i + 1] : null;
                // A label just before an unnamed entry or picker, or before a switch, is its caption.
                bool blnIsCaption = children[i] is Label && (next is Switch || ((next is Entry || next is Editor || next is Picker) && next.StyleId == null));
                if (!blnIsCaption)
                {
                    Walk(children[i], label, list);
                }
            }
        }

        static Shown Describe(Element element, string strCaption)
        {
            Shown shown = new Shown { Element = element, Name = element.StyleId, Caption = strCaption };
            // The entry, editor and picker lines are labelled by x:Name, and by the caption when
            // there is no name.
            string strId = shown.Name ?? strCaption;
            switch (element)
            {
                case Label label:
                    shown.Kind = "label";
                    shown.Text = Flat(label.Text ?? label.FormattedText?.ToString());
                    shown.Line = $"[label] {shown.Text}";
                    // Empty labels return null so they take no line.
                    return string.IsNullOrEmpty(shown.Text) ? null : shown;
                case Entry entry:
                    shown.Kind = "entry";
                    // Passwords show one asterisk per character, so "abc" becomes "***". An empty
                    // value with a placeholder shows "(placeholder)".
                    string strValue = entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text;
                    shown.Line = $"[entry {strId}] {(string.IsNullOrEmpty(strValue) && !string.IsNullOrEmpty(entry.Placeholder) ? $"({entry.Placeholder})" : strValue)}";
                    return shown;
                case Editor editor:
                    shown.Kind = "entry";
                    shown.Line = $"[editor {strId}] {Flat(editor.Text)}";
                    return shown;
                case Button button:
                    shown.Kind = "button";
                    shown.Text = button.Text;
                    shown.Line = $"[button] {button.Text}{(button.IsEnabled ? "" : " (disabled)")}";
                    return shown;
                case Switch toggle:
                    shown.Kind = "switch";
                    shown.Line = $"[switch] {strCaption ?? shown.Name}: {(toggle.IsToggled ? "on" : "off")}";
                    return shown;
                case Picker picker:
                    shown.Kind = "picker";
                    // SelectedIndex -1 (nothing chosen), or any index outside Items, shows "-".
                    string strSelected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-";
                    shown.Line = $"[picker {strId}] {strSelected} (items: {string.Join(" | ", picker.Items)})";
                    return shown;
                case Image image:
                    shown.Kind = "image";
                    // A tappable image without a name (a cell's menu button) is named by its number.
                    if (shown.Name == null && image.GestureRecognizers.Count > 0)
                    {
                        // The pre-increment makes the first unnamed tappable image "#1".
                        shown.Name = "#" + ++_intTappableImages;
                    }
                    shown.Line = $"[image {shown.Name}]";
                    return shown.Name == null ? null : shown;
            }
            return null;
        }

        /// <summary>
        /// A cell or list row holding only labels is one line of its texts; else its elements each.
        /// </summary>
        static void WalkCell(Cell cell, View owner, string strKind, List<Shown> list)
        {
            // Items are gathered apart from the main list so they can be tagged with their cell
            // and owner, and folded if they are all labels.
            List<Shown> items = new List<Shown>();
            if (cell is TextCell textCell)
            {
                // Empty Text or Detail values are dropped. Cell types other than TextCell and
                // ViewCell yield no items.
                items.AddRange(new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)).Select(t => new Shown { Kind = "label", Text = t, Element = cell }));
            }
            else if (cell is ViewCell viewCell && viewCell.View != null)
            {
                Walk(viewCell.View, null, items);
            }
            foreach (Shown item in items)
            {
                item.Cell = cell;
                item.Owner = owner;
            }
            if (items.Count > 0 && items.All(i => i.Kind == "label"))
            {
                // Labels "Mon" and "9:00" give the line "[row] Mon | 9:00". The items are still
                // added afterwards with null lines, so each text stays searchable on its own.
                string strText = string.Join(" | ", items.Select(i => i.Text));
                Element target = (cell as ViewCell)?.View ?? (Element)cell;
                list.Add(new Shown { Kind = strKind, Text = strText, Element = target, Cell = cell, Owner = owner, Line = $"[{strKind}] {strText}" });
                items.ForEach(i => i.Line = null);
            }
            list.AddRange(items);
        }

        internal static string Flat(string strText)
        {
            // "\r\n" is replaced first so a CRLF becomes one space, not two; null input stays
            // null.
            return strText?.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
        }
    }
}
