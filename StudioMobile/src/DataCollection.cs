/*
 * Gathers loaded app data in one object: the schedule user and items, equipment and service
 * agreement lists, project data, and resource icons.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using StudioMobile.Helpers;
using StudioMobile.ViewModels;
using StudioMobile.Models;

namespace StudioMobile
{
    public class DataCollection
    {
        public SelectableUserItem ScheduleUser;
        public List<ItemViewModel> ScheduleData = new List<ItemViewModel>();
        public ObservableCollection<EquipmentItem> EquipmentData = new ObservableCollection<EquipmentItem>();
        public ObservableCollection<DynamicItem> ServiceAgreementData = new ObservableCollection<DynamicItem>();
        public ProjectDataCollection ProjectData = new ProjectDataCollection();
        /// <summary>
        /// Keys ignore case under the current culture, so "Room" and "ROOM" share one entry.
        /// </summary>
        public Dictionary<string, ImageFileCollection> ResourceIcons = new Dictionary<string, ImageFileCollection>(StringComparer.CurrentCultureIgnoreCase);
    }
}
