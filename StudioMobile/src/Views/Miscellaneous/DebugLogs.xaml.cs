/*
 * Builds a table of stored error records and in-memory debug log records, one cell per record, in
 * an "Error Logs" section and a "Debug Logs" section. Both constructors fill the table at once.
 * The flagged constructor also shows a back button that swaps the app's main page to the login
 * page. Clearing error records rebuilds the table through the same loader.
 */
using EvdaVia;
using System;
using StudioMobile.Models;
using StudioMobile.ViewModels;
using StudioMobile.Helpers;
using StudioMobile.Resx;
using StudioMobile.Views.Login;
using Xamarin.Forms;
using System.Diagnostics;
using Xamarin.Forms.Xaml;

namespace StudioMobile.Views.Miscellaneous {
	public partial class DebugLogs : SwContentPage {
		/// <summary>
		/// Set only by the second constructor; it decides both the back button's visibility and
		/// whether BackToLogin navigates.
		/// </summary>
		private bool _fromLogin = false;

		public DebugLogs() {
			InitializeComponent ();
			LoadLogs();
		}

		public DebugLogs(bool FromLogin) {
			InitializeComponent ();
			_fromLogin = FromLogin;

			if (_fromLogin) {
				slBackButton.IsVisible = true;
			}
		
			LoadLogs();
		}

		private void LoadLogs()
		{
			TableRoot root = new TableRoot();

			TableSection mainSection = new TableSection("Error Logs");

			// A section joins the root only if at least one record was added, so an empty store
			// shows no heading for it.
			bool hasLogs = false;

			foreach (ErrorItem error in ErrorItem.GetAllRecords())
			{
				ItemViewModel viewModel = new ItemViewModel();
				viewModel.TextLines.Add(new CalendarTextLine(string.Format("Timestamp: {0} (UTC)", error.ErrorTimestamp), new LineProperties { FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium) }, false));
				viewModel.TextLines.Add(new CalendarTextLine(string.Format("Info: {0}", error.ErrorInformation), new LineProperties { FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium) }, false));
				if (error.ErrorExtraData != string.Empty)
				{
					viewModel.TextLines.Add(new CalendarTextLine(string.Format("Data: {0}", error.ErrorExtraData), new LineProperties { FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium) }, false));					
				}
				mainSection.Add(new SwCalendarItemCell(viewModel, -1));
				hasLogs = true;
			}
			if (hasLogs)
			{
				root.Add(mainSection);
			}

			// Reset so the debug section's visibility depends only on debug records.
			hasLogs = false;

			mainSection = new TableSection("Debug Logs");

			foreach (LogRecord log in GlobalFunctions.CurrentDebugLogs.GetRecords())
			{
				ItemViewModel viewModel = new ItemViewModel();
				viewModel.TextLines.Add(new CalendarTextLine(string.Format("Timestamp: {0} (UTC)", log.RecordTimeStamp), new LineProperties { FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium) }, false));
				viewModel.TextLines.Add(new CalendarTextLine(string.Format("Info: {0}", log.RecordInfo), new LineProperties { FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium) }, false));
				mainSection.Add(new SwCalendarItemCell(viewModel, -1));
				hasLogs = true;
			}
			if (hasLogs)
			{
				root.Add(mainSection);
			}

			// The finished root is assigned in one step on the main thread, where UI properties
			// must be set.
			Device.BeginInvokeOnMainThread(() =>
							{
				tblMain.Root = root;			
			});

		}

		private void BackToLogin(object sender, EventArgs e)
		{
			if (_fromLogin)
			{
				// Replaces the root page rather than popping a navigation stack.
				Application.Current.MainPage = new LoginPage();
			}
		}

		private void TransmitLogs(object sender, EventArgs args)
		{
			this.DisplayAlert("Alert", "This feature is not yet implemented on your server.", "OK");
		}

		private void ClearLogs(object sender, EventArgs args)
		{
			ErrorItem.ClearRecords();
			// Reloads before the alert so the cleared error cells are already gone.
			LoadLogs();
			this.DisplayAlert(AppResources.titleDebugLogs, AppResources.msgLogsCleared, AppResources.btnOK);
		}

	}
}
