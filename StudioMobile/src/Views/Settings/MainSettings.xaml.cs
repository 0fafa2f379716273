/*
 * Sets up a two-tab settings screen with a settings table page and a license page, and on iOS
 * fills a caller's grid with a custom two-cell tab strip. Each cell shows a bold title over a
 * one-unit line that is black for the current page.
 */
using StudioMobile.Resx;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudioMobile.Views.Settings
{
    public partial class MainSettings 
    {
        public MainSettings(bool fromLogin)
        {
            InitializeComponent();
            // The order of adding sets the tab order, with settings first.
            Children.Add(new SettingsTablePage(fromLogin));
            Children.Add(new LicensePage(fromLogin));
        }


        public static void CreateAndSetTabGridView(Grid grid, bool IsSettingsPage, EventHandler evOther)
        {
            //only for ios
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.IsVisible = true;
                // With IsSettingsPage true, the settings cell at column 0 is underlined black with
                // no tap handler, and the licensing cell at column 1 gets evOther.
                grid.Children.Add(generateGridItem(AppResources.titleSettings, IsSettingsPage ? null : evOther, IsSettingsPage == true), 0, 0);
                grid.Children.Add(generateGridItem(AppResources.titleLicensing, IsSettingsPage ? evOther : null, IsSettingsPage == false), 1, 0);
            }
            else
                grid.IsVisible = false;

        }
        private static View generateGridItem(string strText, EventHandler ev, bool isThisPage = true)
        {
            StackLayout slItem = new StackLayout();
            // A null handler leaves the cell untappable, which marks the current page.
            if (ev != null)
                slItem.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() => ev(slItem, new EventArgs()))
                });
            slItem.Children.Add(new SwLabel { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = strText, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center });
            slItem.Children.Add(new BoxView { Color = isThisPage ? Color.Black : Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });
            slItem.HeightRequest = 33;
            return slItem;
        }
    }
}
