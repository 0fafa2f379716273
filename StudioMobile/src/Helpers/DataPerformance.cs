/*
 * Stopwatch-style timing for five phases of a data load: web service download, sort, store, filter
 * and add-view. Each phase has a start setter, stamped with the current UTC time or a given time,
 * and an end setter that stores the elapsed span. Getters report that span in seconds or
 * milliseconds, with negative spans shown as 0. Call the start setter and then the end setter for
 * each phase; GetPerformanceInfo formats all five phases and their sum. Clear resets every phase
 * so it reads 0 until it is measured again.
 */
using StudioMobile;
using StudioMobile.Helpers;
using StudioMobile.MobileService;
using StudioMobile.Models;
using EvdaVia;
using EvdaVia.DynamicObjects;
using EvdaVia.MobileWebService;
using System;
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    public class DataPerformance
    {
        DateTime dateWCFStart;
        TimeSpan tsWCF;
        DateTime dateSortStart;
        TimeSpan tsSort;
        DateTime dateStoreDataStart;
        TimeSpan tsStoreData;
        DateTime dateFilterStart;
        TimeSpan tsFilter;
        DateTime dateAddViewStart;
        TimeSpan tsAddView;

        public void SetAddViewStart ()
        {
            dateAddViewStart = DateTime.UtcNow;
        }
        /// <summary>
        /// The end setter subtracts the passed time from DateTime.UtcNow, and that subtraction
        /// ignores DateTime.Kind. A local time would therefore be off by the UTC offset, and the
        /// same holds for every overload taking a time.
        /// </summary>
        public void SetAddViewStart (DateTime dtStart)
        {
            dateAddViewStart = dtStart;
        }

        public void SetSortStart ()
        {
            dateSortStart = DateTime.UtcNow;
        }

        public void SetSortStart (DateTime dtStart)
        {
            dateSortStart = dtStart;
        }

        public void SetStoreDataStart ()
        {
            dateStoreDataStart = DateTime.UtcNow;
        }

        public void SetStoreDataStart (DateTime dtStart)
        {
            dateStoreDataStart = dtStart;
        }

        public void SetFilterStart ()
        {
            dateFilterStart = DateTime.UtcNow;
        }

        public void SetFilterStart (DateTime dtStart)
        {
            dateFilterStart = dtStart;
        }

        public void SetWCFStart ()
        {
            dateWCFStart = DateTime.UtcNow;
        }

        public void SetWCFStart (DateTime dtStart)
        {
            dateWCFStart = dtStart;
        }

        public void SetWCFEnd ()
        {
            // If no start was set since construction or Clear, the span is measured from
            // DateTime.MinValue and is very large.
            tsWCF = DateTime.UtcNow.Subtract (dateWCFStart);
        }

        public void SetSortEnd ()
        {
            tsSort = DateTime.UtcNow.Subtract (dateSortStart);
        }

        public void SetStoreDataEnd ()
        {
            tsStoreData = DateTime.UtcNow.Subtract (dateStoreDataStart);
        }

        public void SetFilterEnd ()
        {
            tsFilter = DateTime.UtcNow.Subtract (dateFilterStart);
        }

        public void SetAddViewEnd ()
        {
            tsAddView = DateTime.UtcNow.Subtract (dateAddViewStart);
        }

        private TimeSpan GetTimeSpanFromType (PerfType type)
        {
            switch (type)
            {
            case PerfType.AddView:
                return tsAddView;

            case PerfType.Filter:
                return tsFilter;

            case PerfType.Sort:
                return tsSort;

            case PerfType.StoreData:
                return tsStoreData;

            case PerfType.WCF:
                return tsWCF;

            default:
                // Any PerfType not listed above yields a zero span.
                return new TimeSpan ();
            }
        }

        public double GetTimeSpan (PerfType type, bool getMS = false)
        {
            try
            {
                var retTS = GetTimeSpanFromType (type);


                if (getMS)
                {
                    // Negative spans clamp to 0, which covers the TimeSpan.MinValue left by Clear.
                    // For example, after Clear, GetSort(true) returns 0.0 until SetSortEnd runs.
                    return retTS.TotalMilliseconds < 0 ? 0.0 : retTS.TotalMilliseconds;
                }

                return retTS.TotalSeconds < 0.0 ? 0.0 : retTS.TotalSeconds;
            }
            catch (Exception)
            {
                return 0.0;
            }
        }

        public double GetAddView (bool getMS = false)
        {
            return GetTimeSpan (PerfType.AddView, getMS);
        }

        public double GetSort (bool getMS = false)
        {
            return GetTimeSpan (PerfType.Sort, getMS);
        }

        public double GetStoreData (bool getMS = false)
        {
            return GetTimeSpan (PerfType.StoreData, getMS);
        }

        public double GetFilter (bool getMS = false)
        {
            return GetTimeSpan (PerfType.Filter, getMS);
        }

        public double GetWCF (bool getMS = false)
        {
            return GetTimeSpan (PerfType.WCF, getMS);
        }

        public void Clear ()
        {
            dateAddViewStart = DateTime.MinValue;
            dateFilterStart = DateTime.MinValue;
            dateSortStart = DateTime.MinValue;
            dateStoreDataStart = DateTime.MinValue;
            dateWCFStart = DateTime.MinValue;
            // TimeSpan.MinValue is negative, so GetTimeSpan reports these phases as 0 instead of
            // an old value.
            tsAddView = TimeSpan.MinValue;
            tsFilter = TimeSpan.MinValue;
            tsSort = TimeSpan.MinValue;
            tsStoreData = TimeSpan.MinValue;
            tsWCF = TimeSpan.MinValue;
        }

        public string GetPerformanceInfo ()
        {
            // Every figure is in seconds, formatted by double.ToString in the current culture. The
            // total adds the five clamped values; for example, 1.5 + 0.25 + 0 + 0.5 + 0.25 gives
            // 2.5.
            var ret = string.Format ("WCF Download: {0} s{1}", GetWCF (false).ToString (), Environment.NewLine) +
                      string.Format ("Sort Data: {0} s{1}", GetSort (false).ToString (), Environment.NewLine) +
                      string.Format ("Store Data: {0} s{1}", GetStoreData (false).ToString (), Environment.NewLine) +
                      string.Format ("Filter: {0} s{1}", GetFilter (false).ToString (), Environment.NewLine) +
                      string.Format ("Add View: {0} s{1}", GetAddView (false).ToString (), Environment.NewLine) +
                      string.Format ("Total: {0} s", (GetWCF (false) + GetSort (false) + GetStoreData (false) + GetFilter (false) + GetAddView (false)).ToString ());
            return ret;
        }
    }
}
