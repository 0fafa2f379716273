/*
 * ItemViewModel holds one calendar event for display, built from a server data object, from plain
 * strings, or copied from another item. The data-object constructor reads each field with a
 * fallback. It turns the numeric status into a CalendarItemStatus through GetStatusFromData, then
 * derives the color from that status through GetBackgroundColorFromStatus. Both that constructor
 * and the copy constructor rebuild FullAddress from the five address parts. GetValueFromFieldName
 * exposes a fixed set of fields as text by name.
 */
using System;
using System.Collections.Generic;
using StudioMobile.Models;
using StudioMobile.Resx;
using EvdaVia.DynamicObjects;
using StudioMobile.Helpers;

namespace StudioMobile.ViewModels
{
    public class ItemViewModel
    {
		#region Constructors
		public ItemViewModel()
		{
			// Every other constructor chains through here, so TextLines is never null right after
			// construction.
			this.TextLines = new List<CalendarTextLine> ();
		}

		/// <summary>
		/// Items built here always get the Unconfirmed-style default color regardless of eStatus.
		/// </summary>
		public ItemViewModel(string strDate, string strTime, string strTitle, string strDesc, CalendarItemStatus eStatus = CalendarItemStatus.Unconfirmed)
			: this()
		{
			// DateTime.Parse reads strDate with the current culture and throws on text it cannot
			// parse; this constructor has no catch, so the exception reaches the caller.
			this.EventDateTime = DateTime.Parse (strDate);
			// ItemTime is stored as given, not derived from EventDateTime as in the data-object
			// constructor.
			this.ItemTime = strTime;
			this.EventTitle = strTitle;
			this.EventDescription = strDesc;
			this.ItemStatus = eStatus;
			// FullAddress and the other fields not set here stay null, not empty.
			this.BackgroundColor = BackgroundColors.Unconfirmed;
		}

		public ItemViewModel(ItemViewModel item)
			:this()
		{
			this.EventID = item.EventID;
			this.EventDateTime = item.EventDateTime;
			this.ItemTime = item.ItemTime;
			this.EventTitle = item.EventTitle;
			this.EventDescription = item.EventDescription;
			this.EventDetail = item.EventDetail;
			this.CallType = item.CallType;
			this.EmployeeID = item.EmployeeID;
			this.EmployeeName = item.EmployeeName;
			this.ItemStatus = item.ItemStatus;
			this.WorkOrderNumber = item.WorkOrderNumber;
			this.WorkOrderDescription = item.WorkOrderDescription;
			this.JobName = item.JobName;
			this.JobNumber = item.JobNumber;
			this.CustomerName = item.CustomerName;
			this.TaskCode = item.TaskCode;
			this.Address1 = item.Address1;
			this.Address2 = item.Address2;
			this.City = item.City;
			this.State = item.State;
			this.Zip = item.Zip;
			this.ContactName = item.ContactName;
			this.ContactEmail = item.ContactEmail;
			this.ContactPhone = item.ContactPhone;
			this.IsCallback = item.IsCallback;
			this.IsEmergency = item.IsEmergency;
			this.LastModified = item.LastModified;
			this.EventStatus = item.EventStatus;
			this.BackgroundColor = item.BackgroundColor;
			this.ShowOnCalendar = item.ShowOnCalendar;
			this.ShowItemUser = item.ShowItemUser;
			// A new list is made, so adding or removing lines on the copy leaves the source item's
			// list unchanged.
			this.TextLines = new List<CalendarTextLine> (item.TextLines);
			// FullAddress is rebuilt from the copied parts rather than copied, so it always
			// matches Address1 through Zip.
			this.FullAddress = GlobalFunctions.BuildFormattedAddress (this.Address1, this.Address2, this.City, this.State, this.Zip);
		}

		/// <summary>
		/// Hex colors per status; isAltColor picks a lighter shade of each, and unknown statuses
		/// use the pale yellow default.
		/// </summary>
		public static string GetBackgroundColorFromStatus(CalendarItemStatus status, bool isAltColor = false)
		{
			switch(status)
			{
			case CalendarItemStatus.Confirmed:
				// For example, Confirmed with isAltColor true gives ConfirmedLight, and with false
				// gives Confirmed.
				return isAltColor ? BackgroundColors.ConfirmedLight : BackgroundColors.Confirmed;
			case CalendarItemStatus.Completed:
				return isAltColor ? BackgroundColors.CompletedLight : BackgroundColors.Completed;
			case CalendarItemStatus.Canceled:
				return isAltColor ? BackgroundColors.CanceledLight : BackgroundColors.Canceled;
			case CalendarItemStatus.STRLogged:
				return isAltColor ? BackgroundColors.STRLoggedLight : BackgroundColors.STRLogged;
			case CalendarItemStatus.WOReconciled:
				return isAltColor ? BackgroundColors.WOReconciledLight : BackgroundColors.WOReconciled;
			default:
				return isAltColor ? BackgroundColors.UnconfirmedLight : BackgroundColors.Unconfirmed;
			}
		}

		/// <summary>
		/// Server status codes; empty or non-numeric input parses to 0 and, like any unlisted code,
		/// becomes Confirmed.
		/// </summary>
		public static CalendarItemStatus GetStatusFromData(string strValue)
		{
			int intData = 0;
			int.TryParse (strValue, out intData);

			// Worked cases: "2001" gives WOReconciled, "2002" gives Unconfirmed, "3" gives
			// STRLogged, and "7" falls to Confirmed.
			switch (intData) 
			{
			case 2:
				return CalendarItemStatus.Canceled;
			case 1:
				return CalendarItemStatus.Completed;
			case 3:
				return CalendarItemStatus.STRLogged;
			case 2002:
				return CalendarItemStatus.Unconfirmed;
			case 2001:
				return CalendarItemStatus.WOReconciled;
			default:
				return CalendarItemStatus.Confirmed;
			}
		}

		/// <summary>
		/// Maps calendar template field names to text; unknown names give "" so a bad template line
		/// renders blank.
		/// </summary>
		public string GetValueFromFieldName(string fieldName)
		{
			// The string switch matches exactly and is case-sensitive, so "eventtitle" gives "".
			switch(fieldName)
			{
			case "EmployeeName":
				// This can be null when the data-object constructor found no matching user.
				return this.EmployeeName;
			case "EventID":
				// This is -1 when the data object had no EventID.
				return this.EventID.ToString ();
			case "EventDateTime":
				// This gives the date only, with no leading zeros; the '/' in the format is the
				// current culture's date separator.
				return this.EventDateTime.ToString("M/d/yyyy");
			case "EventDetail":
				return this.EventDetail;
			case "EventTitle":
				return this.EventTitle;
			case "EventDescription":
				return this.EventDescription;
			case "WorkOrderNumber":
				return this.WorkOrderNumber;
			case "CallType":
				return this.CallType;
			case "CustomerName":
				return this.CustomerName;
			case "JobNumber":
				return this.JobNumber;
			case "TaskCode":
				return this.TaskCode;
			case "JobName":
				return this.JobName;
			case "WorkOrderDescription":
				return this.WorkOrderDescription;
			default:
				return "";
			}
		}
		/// <summary>
		/// Each field falls back to a default when missing; an exception part way leaves the rest
		/// unset but keeps the default color.
		/// </summary>
		public ItemViewModel(SwQtDynamicObject dataObject, List<UserListItem> availableUsers)
			: this()
		{
			// The color is set before the try block, so an early exception still leaves a usable
			// color.
			this.BackgroundColor = BackgroundColors.Unconfirmed;
			try
			{
				// -1 marks a missing ID.
				this.EventID = GlobalFunctions.ReturnLongDataFromListItem (dataObject, "EventID", -1);
				// A missing date becomes 1900-01-01, which falls outside any shown week so the
				// item is hidden.
				this.EventDateTime = DateTime.Parse (GlobalFunctions.ReturnDataFromListItem (dataObject, "EventDateTime", "1900-01-01"));
				// This is the 24-hour time, so 2:30 PM becomes "14:30:00".
				this.ItemTime = this.EventDateTime.ToString ("HH:mm:ss");
				// Midnight is taken to mean no time was set, so no time is shown.
				if (this.ItemTime == GlobalFunctions.EmptyTime) {
					this.ItemTime = "";
				}
				this.EventTitle = GlobalFunctions.ReturnDataFromListItem (dataObject, "EventTitle", "");
				this.EventDetail = GlobalFunctions.ReturnDataFromListItem (dataObject, "EventDetail", "");
				this.EventDescription = GlobalFunctions.ReturnDataFromListItem(dataObject, "EventDescription", "");
				this.CallType = GlobalFunctions.ReturnDataFromListItem (dataObject, "CallType", "");
				this.EmployeeID = GlobalFunctions.ReturnDataFromListItem (dataObject, "EmployeeID", "");
				// With a null list, or no ID match, EmployeeName stays null.
				if (availableUsers != null) {
					foreach (UserListItem item in availableUsers) {
						// EmployeeID is a string, so it is compared against the user ID's text;
						// with no match EmployeeName stays null.
						if (item.UserID.ToString () == this.EmployeeID) {
							this.EmployeeName = item.DisplayName;
							break;
						}
					}
				}
				// An absent status passes "" and so becomes Confirmed, not Unconfirmed.
				this.EventStatus = GetStatusFromData(GlobalFunctions.ReturnDataFromListItem (dataObject, "EventStatus", ""));
				this.WorkOrderNumber = GlobalFunctions.ReturnDataFromListItem (dataObject, "WorkOrderNumber", "");
				this.WorkOrderDescription = GlobalFunctions.ReturnDataFromListItem(dataObject, "WorkOrderDescription", "");
				this.JobName = GlobalFunctions.ReturnDataFromListItem (dataObject, "JobName", "");
				this.JobNumber = GlobalFunctions.ReturnDataFromListItem (dataObject, "JobNumber", "");
				this.TaskCode = GlobalFunctions.ReturnDataFromListItem (dataObject, "TaskCode", "");
				this.CustomerName = GlobalFunctions.ReturnDataFromListItem (dataObject, "CustomerName", "");
				this.Address1 = GlobalFunctions.ReturnDataFromListItem (dataObject, "Address1", "");
				this.Address2 = GlobalFunctions.ReturnDataFromListItem (dataObject, "Address2", "");
				this.City = GlobalFunctions.ReturnDataFromListItem (dataObject, "City", "");
				this.State = GlobalFunctions.ReturnDataFromListItem (dataObject, "State", "");
				this.Zip = GlobalFunctions.ReturnDataFromListItem (dataObject, "Zip", "");
				// This runs only after all five parts are read, so it sees the values just parsed.
				this.FullAddress = GlobalFunctions.BuildFormattedAddress (this.Address1, this.Address2, this.City, this.State, this.Zip);
				// Trim strips leading and trailing whitespace from each contact field.
				this.ContactName = GlobalFunctions.ReturnDataFromListItem (dataObject, "ContactName", "").Trim();
				this.ContactPhone = GlobalFunctions.ReturnDataFromListItem (dataObject, "ContactPhone", "").Trim();
				this.ContactEmail = GlobalFunctions.ReturnDataFromListItem (dataObject, "ContactEmail", "").Trim();
				this.IsCallback = GlobalFunctions.ReturnBoolDataFromListItem (dataObject, "IsCallback", false);
				this.IsEmergency = GlobalFunctions.ReturnBoolDataFromListItem (dataObject, "IsEmergency", false);
				// bool.Parse throws on any value other than true/false, which lands in the catch
				// after most fields are set.
				this.ShowOnCalendar = bool.Parse(GlobalFunctions.ReturnDataFromListItem (dataObject, "ShowOnCalendar", "true"));
				// The color follows EventStatus and is set last, so any earlier exception leaves
				// the Unconfirmed default in place.
				this.BackgroundColor = ItemViewModel.GetBackgroundColorFromStatus(this.EventStatus, false);
			}
			catch(Exception ex)
			{
				// The exception is logged and swallowed, so the caller gets an item with only the
				// fields read before the failure.
				GlobalFunctions.LogError ("CalendarItemModel.ItemViewModel<object>", ex, "");
			}
		}
		#endregion

		#region class properties
		/// <summary>
		/// This is -1 when the server data lacked an ID, and 0 for items made by the string or
		/// parameterless constructor.
		/// </summary>
		public long EventID { get; set; }

		public string EventTitle { get; set; }

		public string EventDescription { get; set; }

		public string EventDetail { get; set; }

		public DateTime EventDateTime { get; set; }

		public string CallType { get; set; }

		public string EmployeeID { get; set; }

		public string EmployeeName { get; set; }

		public string WorkOrderNumber { get; set; }

		public string WorkOrderDescription { get; set; }

		public string JobName { get; set; }

		public string JobNumber { get; set; }

		public string TaskCode { get; set; }

		public string CustomerName { get; set; }

		public string Address1 { get; set; }

		public string Address2 { get; set; }

		public string City { get; set; }

		public string State { get; set; }

		public string Zip { get; set; }

		/// <summary>
		/// This is set only by the copy and data-object constructors; the other two leave it null.
		/// </summary>
		public string FullAddress { get; set; }

		public bool IsEmergency { get; set; }

		public bool IsCallback { get; set; }

		public string ContactName { get; set; }

		public string ContactEmail { get; set; }

		public string ContactPhone { get; set; }

		/// <summary>
		/// This is false unless the data-object or copy constructor sets it; the data-object path
		/// defaults it to true when the field is missing.
		/// </summary>
		public bool ShowOnCalendar { get; set; }

		/// <summary>
		/// No constructor here reads this from server data; only the copy constructor carries it
		/// over.
		/// </summary>
		public string LastModified { get; set; }

		/// <summary>
		/// This is set from server data or by copy; the string constructor leaves it at the enum's
		/// default value.
		/// </summary>
		public CalendarItemStatus EventStatus { get; set; }

		/// <summary>
		/// This is false from every constructor except the copy, which carries the source's value.
		/// </summary>
		public bool ShowItemUser { get; set; }

		public List<CalendarTextLine> TextLines { get; set; }

		public string BackgroundColor { get; set; }

		/// <summary>
		/// This is separate from EventStatus. The string constructor sets only this one, the
		/// data-object constructor only EventStatus, and the copy constructor carries both.
		/// </summary>
		public CalendarItemStatus ItemStatus { get; set; }

		/// <summary>
		/// This is "" when the event time is midnight, "HH:mm:ss" from server data, or the caller's
		/// raw text from the string constructor.
		/// </summary>
		public string ItemTime { get; set; }
		#endregion
	}
}
