/*
 * An observable list of item view models that also carries full-date, short-date and weekday label
 * strings.
 */
using System;
using System.Collections.ObjectModel;

namespace StudioMobile.ViewModels
{
    public class GroupedItemViewModel : ObservableCollection<ItemViewModel>
    {
        public string FullDate { get; set; }

        public string ShortDate { get; set; }

        public string DayOfWeek { get; set; }

    }
}
