using System.Collections.Generic;

namespace StudioMobile.Models
{
    /// <summary>
    /// An employee group and the ids of its members.
    /// </summary>
    public class GroupListItem
    {
        public long GroupID { get; }

        public string DisplayName { get; }

        public List<string> UsersInGroup { get; }

        public GroupListItem(long groupId, string strName, List<string> listUsers)
        {
            GroupID = groupId;
            DisplayName = strName;
            UsersInGroup = listUsers;
        }
    }

    /// <summary>
    /// An employee and the groups they belong to.
    /// </summary>
    public class UserListItem
    {
        public long UserID { get; }

        public string DisplayName { get; }

        public List<long> GroupIDs { get; } = new List<long>();

        public UserListItem(long userId, string strFirstName, string strLastName)
        {
            UserID = userId;
            DisplayName = (strFirstName + " " + strLastName).Trim();
        }
    }

    /// <summary>
    /// A group or a user as the schedule's picker shows it.
    /// </summary>
    public class SelectableUserItem
    {
        public long itemID { get; }

        public string displayName { get; }

        public bool isGroup { get; }

        public SelectableUserItem(long id, string strName, bool blnIsGroup)
        {
            itemID = id;
            displayName = strName;
            isGroup = blnIsGroup;
        }
    }
}
