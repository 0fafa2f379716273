/*
 * Shows calendar events either for one Sunday-to-Saturday week or for a single day, built from a
 * schedule list shared through App.CurrentData. A weekly page fetches events from the mobile web
 * service when it appears, unless the shared list is already filled and the picker already shows
 * the selected user. A daily page is pushed from a weekly page's date header and only refilters
 * that shared list. Each display pass filters the list to the current date range and builds a
 * table with one header per date and one cell per event. The IsLoading flag keeps picker events
 * raised during setup from triggering user changes and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using StudioMobile.Helpers;
using StudioMobile.MobileService;
using EvdaVia.MobileWebService;
using EvdaVia.DynamicObjects;
using StudioMobile.Models;
using StudioMobile.Resx;
using StudioMobile.ViewModels;

namespace StudioMobile.Views.Calendar
{
	public partial class DailyWeeklyViewPage : SwContentPage
	{
		/// <summary>
		/// Weekly mode fetches data and pages by 7 days; daily mode never fetches and pages by 1
		/// day.
		/// </summary>
		public enum PageMode
		{
			WeeklyView,
			DailyView,
		}
		private PageMode CurrentPageMode;
		private DateTime currentDate = DateTime.Now;
		/// <summary>
		/// Buffer that fetched items are collected in before being sorted into the shared schedule
		/// list.
		/// </summary>
		private List<ItemViewModel> weeklyData = new List<ItemViewModel>();
        /// <summary>
        /// Timings for fetching, storing and building the view; developers can show them by tapping
        /// the current-user label.
        /// </summary>
        private DataPerformance perfData = new DataPerformance();

        #region Constructors
        /// <summary>
        /// Builds a weekly page; it loads nothing here, because the Appearing handler fetches the
        /// data.
        /// </summary>
        public DailyWeeklyViewPage ()
		{
			PageName = "Calendar Weekly View Page";
			GlobalFunctions.CurrentDebugLogs.AddRecord (new LogRecord (String.Format("{0}: Page Initialization", PageName)));

			InitializePage ();

			CurrentPageMode = PageMode.WeeklyView;
			Title = AppResources.titleWeeklyView;
			// Formatting the date as yyyy-MM-dd and parsing it back drops the time of day, so
			// 14:30 becomes 00:00 and date ranges start at midnight.
			this.currentDate = DateTime.Parse (this.currentDate.ToString ("yyyy-MM-dd") + " 00:00:00.0000");

			this.Appearing += NewWeeklyViewPage_Appearing;

			FinishInitialization ();
		}

		/// <summary>
		/// Builds a daily page. The date string gets a midnight time appended before parsing, so it
		/// must hold a date with no time part.
		/// </summary>
		public DailyWeeklyViewPage (string strSelectedDate)
		{
			PageName = "Calendar Daily View Page";
			GlobalFunctions.CurrentDebugLogs.AddRecord (new LogRecord (String.Format("{0}: Page Initialization", PageName)));

			InitializePage ();

			CurrentPageMode = PageMode.DailyView;
			Title = AppResources.titleDailyView;
			this.currentDate = DateTime.Parse (strSelectedDate + " 00:00:00.0000");

			this.Appearing += NewWeeklyViewPage_Appearing;

			FinishInitialization ();

			//load the data
			loadDataForDate();
		}

		private void InitializePage()
		{
			// This must run first, because the arrow images and picker used below are created by
			// it.
			InitializeComponent ();

			this.imgBtnPrevious.Source = GlobalFunctions.LoadImage ("ExpandButton");
			this.imgBtnPrevious.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(() => MovePrevious(this))
				});

			this.imgBtnNext.Source = GlobalFunctions.LoadImage ("CollapseButton");
			this.imgBtnNext.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(() => MoveNext(this))
				});
		}

		/// <summary>
		/// Chooses the selected user, fills the picker and wires its change event.
		/// </summary>
		private void FinishInitialization()
		{
			try
			{
				App.CurrentAppInfo.AvailableUsersList = GlobalFunctions.ReturnGroupListItems ();

				// A positive value means the user was picked by hand earlier. That choice is kept
				// only if it is still in the list; otherwise the signed-in user is chosen.
				if (App.CurrentAppInfo.LastManualUserSelected > 0) {
					if (App.CurrentAppInfo.AvailableUsersList.Find (x => x.itemID == App.CurrentAppInfo.LastManualUserSelected) != null) {
						App.CurrentAppInfo.SelectedUser = App.CurrentAppInfo.AvailableUsersList.Find (x => x.itemID == App.CurrentAppInfo.LastManualUserSelected);
					} else {
						App.CurrentAppInfo.SelectedUser = App.CurrentAppInfo.AvailableUsersList.Find (x => x.itemID == App.CurrentUserInfo.UserID);
					}
				} else {
					App.CurrentAppInfo.SelectedUser = App.CurrentAppInfo.AvailableUsersList.Find (x => x.itemID == App.CurrentUserInfo.UserID);
				}

				// Falls back to the first entry when neither choice matched; with an empty list
				// the selection stays null.
				if(App.CurrentAppInfo.SelectedUser == null && App.CurrentAppInfo.AvailableUsersList.Count > 0)
				{
					App.CurrentAppInfo.SelectedUser = App.CurrentAppInfo.AvailableUsersList [0];
				}

				this.spnSelectedUser.PopulateItems(App.CurrentAppInfo.AvailableUsersList.ToList<object> (), "displayName");
				if (App.CurrentAppInfo.SelectedUser != null) {
					this.spnSelectedUser.SetSelectedItem (App.CurrentAppInfo.SelectedUser, "displayName");
				}
				// iOS reports a picker change through Unfocused, other platforms through
				// SelectedIndexChanged.
				if (Device.RuntimePlatform == Device.iOS) {
					spnSelectedUser.Unfocused += this.ChangeSelectedUser;
				} else {
					spnSelectedUser.SelectedIndexChanged += this.ChangeSelectedUser;
				}

				if (GlobalFunctions.IsDeveloper) {
					this.lblCurrentUser.GestureRecognizers.Add (new TapGestureRecognizer () {Command = new Command (() => {
							DisplayAlert("Performance Data", perfData.GetPerformanceInfo(), "OK");
						})
					});
				}
			}
			catch (Exception ex)
			{
				GlobalFunctions.LogError(String.Format("DailyWeeklyViewPage.{0}.FinishInitializing", CurrentPageMode == PageMode.WeeklyView ? "WeeklyView" : "DialyView"), ex, "");
			}
			finally
			{
				// Cleared even if setup throws, so ChangeSelectedUser starts reacting only after
				// the picker has been filled.
				this.IsLoading = false;
			}

		}
		#endregion

		#region MessageSubscriptions
		void NewWeeklyViewPage_Appearing (object sender, EventArgs e)
		{
			//exit if this is pulished as a Daily view from the calendar view
			if (CurrentPageMode == PageMode.DailyView) {
				return;
			}

			try
			{
				//check to see if you need to reload the data
				if(App.CurrentData.ScheduleData.Count > 0 && App.CurrentAppInfo.SelectedUser != null && 
					this.spnSelectedUser.SelectedIndex == this.spnSelectedUser.Items.IndexOf(App.CurrentAppInfo.SelectedUser.displayName))
				{
					this.IsLoading = true;
					this.loadDataForDate();
					this.IsLoading = false;
				}
				else
				{
					//load weekly view from WCF
					this.IsLoading = true;
					if (App.CurrentAppInfo.SelectedUser != null) {
						this.spnSelectedUser.SelectedIndex = this.spnSelectedUser.Items.IndexOf (App.CurrentAppInfo.SelectedUser.displayName);
					}
					this.IsLoading = false;
					loadData (true);
					App.CurrentAppInfo.SelectedUserChanged = false;
				}


			} catch (Exception ex) {
				GlobalFunctions.LogError(String.Format("DailyWeeklyViewPage.{0}.Appearing", CurrentPageMode == PageMode.WeeklyView ? "WeeklyView" : "DailyView"), ex, "");
			}
		}
		#endregion

		#region Calendar Functions
		/// <summary>
		/// Fetches all events for the selected user, turns each row into a view model and stores
		/// them sorted by time, then employee name. The shared list is cleared first, so if the
		/// result is null or empty, nothing is shown until the next load.
		/// </summary>
		private async void loadData(bool loadForDate)
		{
			perfData.Clear ();
			this.weeklyData.Clear ();
			App.CurrentData.ScheduleData.Clear ();

			try
			{
				//show progress bar
				ShowProgressBar (AppResources.titlePleaseWait, AppResources.lblLoadingCalendarItems);

				perfData.SetWCFStart();
                MobileDataService data = new MobileDataService(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
                SwQtMobileServiceResult result = await data.ExecuteCalendarEventsExView(GlobalFunctions.ReturnUserQuery(App.CurrentAppInfo.SelectedUser), default(DateTime), default(DateTime), 0);
				perfData.SetWCFEnd ();

				if (result != null && result.DataCollections.Count > 0)
				{
					//store in memory
					try
					{
						perfData.SetStoreDataStart();
						List<string> templateLines = GlobalFunctions.GetCalendarTemplate();
						foreach (SwQtDynamicObject data1 in result.DataCollections[0].Data)
						{
							ItemViewModel tempItemViewModel = new ItemViewModel(data1, App.CurrentAppInfo.AvailableUserList);
							GlobalFunctions.GenerateCalendarTextLines(ref tempItemViewModel, templateLines);
							// Shows each item's user only when the selected entry is a group.
							tempItemViewModel.ShowItemUser = App.CurrentAppInfo.SelectedUser != null && App.CurrentAppInfo.SelectedUser.isGroup ? true : false;
							weeklyData.Add (tempItemViewModel);
						}
						App.CurrentData.ScheduleData = new List<ItemViewModel>(weeklyData
							.OrderBy (o => o.EventDateTime)
							.ThenBy (o => o.EmployeeName));
						App.CurrentData.ScheduleUser = App.CurrentAppInfo.SelectedUser;
						perfData.SetStoreDataEnd();
					}
					catch (Exception ex)
					{
						GlobalFunctions.LogError ("WeeklyViewPage.LoadData", ex, loadForDate.ToString());
					}
					finally
					{
						// Runs even when storing fails, so the poll time is stamped and the view
						// rebuilt from whatever was stored.
						LastDataPoll.scheduleData = DateTime.Now;

						if(loadForDate)
						{
							loadDataForDate();
						}
					}
				}
			}
			catch(Exception ex)
			{
				GlobalFunctions.LogError("WeeklyViewPage.LoadDataMainLoop", ex, loadForDate.ToString());
			}
			finally
			{
				// The progress bar is hidden on the main thread on every path, including errors.
				Device.BeginInvokeOnMainThread (() => {
					HideProgressBar();
				});
			}
		}

		/// <summary>
		/// Load the last refreshed data for the selected day
		/// </summary>
		private void loadDataForDate()
		{
			perfData.SetAddViewStart();
			TableRoot root = new TableRoot();
			TableSection section = new TableSection();

			DateTime startDate = DateTime.MinValue;
			DateTime endDate = DateTime.MinValue;

			if (CurrentPageMode == PageMode.WeeklyView) {
				// Steps back to Sunday. A Wednesday (DayOfWeek 3) minus 3 days gives the Sunday
				// that starts its week.
				startDate = this.currentDate.AddDays (-(int)this.currentDate.DayOfWeek);
				// Last tick of Saturday, since the check below is inclusive and an event at exactly
				// midnight of the next Sunday belongs to the next week.
				endDate = startDate.AddDays (7).AddTicks (-1);
			} else {
				startDate = this.currentDate;
				// Ends on the last tick of the same day, because the filter below is inclusive.
				endDate = this.currentDate.AddDays (1).AddTicks (-1);
			}

			// OrderBy is stable, so events at the same time keep the employee-name order set in
			// loadData.
			List<ItemViewModel> tempLines = new List<ItemViewModel> (App.CurrentData.ScheduleData.Where (o => o.EventDateTime >= startDate &&
				o.EventDateTime <= endDate).OrderBy (o => o.EventDateTime));

			// Holds the date of the last header added. Items are sorted, so each date with events
			// gets exactly one header, and days without events get none.
			string strDateCheck = "";
				foreach (ItemViewModel itemLine in tempLines) {
				if(strDateCheck != itemLine.EventDateTime.ToString("yyyy-MM-dd"))
				{
					// The second argument is the yyyy-MM-dd date, in the format the daily-view
					// constructor parses.
					SwCalendarHeaderCell cellHeader = new SwCalendarHeaderCell(itemLine.EventDateTime.ToString ("dddd M/d/yyyy"), itemLine.EventDateTime.ToString("yyyy-MM-dd"));
					cellHeader.ItemTapped += ShowDailyView;
					section.Add (cellHeader);
					strDateCheck = itemLine.EventDateTime.ToString("yyyy-MM-dd");
				}
				SwCalendarItemCell cellCalendarItem = new SwCalendarItemCell(itemLine, this.tblWeekView.Width);
					cellCalendarItem.ItemTapped += this.OnTapped;
					section.Add (cellCalendarItem);
				}
			root.Add (section);
			GC.Collect();

			// The table root is set on the main thread, because this method also runs after the
			// await in loadData.
			Device.BeginInvokeOnMainThread (() => {
				tblWeekView.Root = root;
			});

			if (CurrentPageMode == PageMode.WeeklyView) {
				this.labelDay.Text = AppResources.titleWeekOf + this.currentDate.FirstDayOfWeek().ToString(AppResources.settingDisplayDateFormat);
			} else {
				this.labelDay.Text = this.currentDate.ToString ("dddd") + "  " + this.currentDate.ToString(AppResources.settingDisplayDateFormat);
			}
			perfData.SetAddViewEnd ();
		}
		#endregion

		#region Toolbar Actions
		/// <summary>
		/// Ignored while IsLoading is set. The user is found by display name, so when names repeat,
		/// the first match wins. The choice is saved under LastUserSelection and the data is
		/// fetched again.
		/// </summary>
		private void ChangeSelectedUser(System.Object sender, EventArgs e)
		{
			if (!this.IsLoading) {
				string strItem = ((SwPicker)sender).Items.ElementAt (((SwPicker)sender).SelectedIndex);
				var item = App.CurrentAppInfo.AvailableUsersList.Find (x => x.displayName == strItem);
				if (item != null) {
					App.CurrentAppInfo.SelectedUser = item;					
					App.CurrentAppInfo.LastManualUserSelected = item.itemID;
					AppSettings.InsertOrUpdateRecord ("LastUserSelection", item.itemID.ToString ());
					this.loadData (true);
				}
			}
		}

		private void ShowDailyView(object sender, ItemTappedEventArgs e)
		{
			// Only weekly pages open a daily view; tapping a header on a daily page does nothing.
			if (CurrentPageMode == PageMode.WeeklyView) {
				Navigation.PushAsync (new DailyWeeklyViewPage (e.Item.ToString ()));
			}
		}

		async void OnTapped (object sender, ItemTappedEventArgs e) {
			// A tap with no item is ignored; any other item must be an ItemViewModel.
			if (e.Item == null) {
				return;
			}

			await Navigation.PushAsync (new DetailViewPage ((ItemViewModel)e.Item, true));
		}

		/// <summary>
		/// Moves back 7 or 1 days and refilters the cached schedule without fetching again.
		/// </summary>
		void MovePrevious (object sender)
		{
			if (CurrentPageMode == PageMode.WeeklyView) {
				this.currentDate = this.currentDate.AddDays (-7);
			} else {
				this.currentDate = this.currentDate.AddDays (-1);
			}

			//load the data
			this.loadDataForDate();
		}

		/// <summary>
		/// Moves forward 7 or 1 days and refilters the cached schedule without fetching again.
		/// </summary>
		void MoveNext (object sender)
		{
			if (CurrentPageMode == PageMode.WeeklyView) {
				this.currentDate = this.currentDate.AddDays (7);
			} else {
				this.currentDate = this.currentDate.AddDays (1);
			}

			//load the data
			this.loadDataForDate();
		}
		#endregion
	}
}
