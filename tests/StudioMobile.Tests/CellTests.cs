/*
 * Builds each custom cell type on the console platform and checks what it renders or announces
 * after its properties change. All walks a cell view's logical tree, and Texts keeps the Label
 * texts from that walk, so the assertions see labels nested at any depth of the layout. Each test
 * calls ConsolePlatform.Init first, so the cells are built on the console platform.
 */
using System.Collections.Generic;
using System.Linq;
using EvdaVia.MobileWebService;
using StudioMobile.ConsoleHost;
using StudioMobile.Helpers;
using StudioMobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// The cells the pages build their rows from: what each shows after its properties change.
    /// </summary>
    public class CellTests
    {
        /// <summary>
        /// Depth-first, parent before children: yields the element, then recurses through each
        /// logical child reached through IElementController. Labels therefore come out in layout
        /// order, however deeply they are nested.
        /// </summary>
        private static IEnumerable<Element> All(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
        }

        /// <summary>
        /// Works only for ViewCells; the cast throws for any other cell. Labels with no text still
        /// contribute a null entry, and the SwLabelCell check relies on that.
        /// </summary>
        private static List<string> Texts(Cell cell)
        {
            return All(((ViewCell)cell).View).OfType<Label>().Select(l => l.Text).ToList();
        }

        [Fact]
        public void CellsRebuildAndAnnounceWhenTheirPropertiesChangeAfterConstruction()
        {
            ConsolePlatform.Init();
            SwCalendarItemCell calendarCell = new SwCalendarItemCell();
            ItemViewModel item = new ItemViewModel { BackgroundColor = "#FFFFE0" };
            item.TextLines.Add(new CalendarTextLine("WO-7", new LineProperties { FontSize = 10 }));
            // The item is assigned after the cell is built, so the text line only shows if setting
            // CalendarItem rebuilds the view.
            calendarCell.CalendarItem = item;
            Assert.Contains("WO-7", Texts(calendarCell));

            SwImageTextCell imageCell = new SwImageTextCell();
            List<string> changed = new List<string>();
            // A "View" entry in this list means the cell replaced its whole view after TextLines
            // or TextLine1 changed.
            imageCell.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            imageCell.TextLines = 1;
            imageCell.TextLine1 = "Line";
            Assert.Contains("View", changed);
            // HeightRequested must carry through to the cell's Height.
            imageCell.HeightRequested = 120;
            Assert.Equal(120, imageCell.Height);

            SwNodeDoubleImageTextCell doubleCell = new SwNodeDoubleImageTextCell();
            // Cleared so that only doubleCell's events are counted. imageCell's handler stays
            // attached, but imageCell is not changed again.
            changed.Clear();
            doubleCell.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            doubleCell.TextLines = 1;
            Assert.Contains("View", changed);

            // A node with one child must report HasChildNodes and supply a non-null
            // NodesCellImageSource.
            SwNodeImageTextCell nodeCell = new SwNodeImageTextCell(new SwQtProjectGraphNodeContract { Name = "Branch", Children = { new SwQtProjectGraphNodeContract { Name = "Leaf" } } });
            Assert.True(nodeCell.HasChildNodes);
            Assert.NotNull(nodeCell.NodesCellImageSource);

            SwLabelCell labelCell = new SwLabelCell("Employee:", null);
            // A null value still produces a label whose Text is null, so the list has two entries.
            Assert.Equal(new[] { "Employee:", null }, Texts(labelCell));
        }

        [Fact]
        public void SwitchesShowTheirTypeAndBindByName()
        {
            ConsolePlatform.Init();
            // A three-state switch must render without any Switch control.
            SwSwitchCell threeState = new SwSwitchCell { SwitchType = SwSwitchCell.eSwitchType.ThreeState };
            Assert.Empty(All(threeState.View).OfType<Switch>());

            // The binding is set by property name against an anonymous object. Reading SwitchValue
            // back proves that the binding resolved.
            SwSwitchCell bound = new SwSwitchCell("Bound") { BindingContext = new { Value = SwSwitchCell.eSwitchValue.True } };
            bound.SetBinding(SwSwitchCell.SwitchValueProperty, "Value");
            Assert.Equal(SwSwitchCell.eSwitchValue.True, bound.SwitchValue);
        }

        [Fact]
        public void APickerRefilledKeepsOnlyTheNewItems()
        {
            ConsolePlatform.Init();
            SwPicker picker = new SwPicker();
            picker.PopulateItems(new List<object> { new { Name = "A" }, new { Name = "B" } }, "Name");
            // The second call replaces the items instead of appending, so only C remains.
            picker.PopulateItems(new List<object> { new { Name = "C" } }, "Name");
            Assert.Equal(new[] { "C" }, picker.Items);
        }

        [Fact]
        public void FileCellsShowTheirIconAndAWorkingActionButton()
        {
            ConsolePlatform.Init();
            SwProjectFileItemCell fileCell = new SwProjectFileItemCell(1, "a.pdf", "5 bytes", 0, null);
            int intClicks = 0;
            fileCell.ActionButtonClicked = (s, e) => intClicks++;
            fileCell.ActionButtonType = ActionButtonTypes.Selection;
            // Single finds the one image that has a gesture recognizer, the action button. It
            // throws if setting the button type added none, or more than one.
            Image button = All(fileCell.View).OfType<Image>().Single(i => i.GestureRecognizers.Count > 0);
            ((TapGestureRecognizer)button.GestureRecognizers[0]).SendTapped(button);
            // A tap sent through the recognizer must reach ActionButtonClicked exactly once.
            Assert.Equal(1, intClicks);

            fileCell.CellImage = "Calendar";
            fileCell.FileProjectName = "b.pdf";
            Assert.Contains("b.pdf", Texts(fileCell));
            // Once CellImage is set, the view holds two images in all.
            Assert.Equal(2, All(fileCell.View).OfType<Image>().Count());
        }
    }
}
