using System.Collections.Generic;

namespace StudioMobile.Models
{
    /// <summary>
    /// The signed-in user's groups and users to choose from, the schedule's chosen user and the
    /// calendar display format.
    /// </summary>
    public class AppInfo
    {
        public string CalendarDisplayFormat { get; set; }

        public long LastManualUserSelected { get; set; }

        public List<GroupListItem> AvailableGroupList { get; set; } = new List<GroupListItem>();

        public List<UserListItem> AvailableUserList { get; set; } = new List<UserListItem>();

        /// <summary>
        /// Groups, then users, as the schedule's picker lists them.
        /// </summary>
        public List<SelectableUserItem> AvailableUsersList { get; set; } = new List<SelectableUserItem>();

        public SelectableUserItem SelectedUser { get; set; }

        public bool SelectedUserChanged { get; set; }
    }
}
