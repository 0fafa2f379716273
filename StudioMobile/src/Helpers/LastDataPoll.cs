/*
 * Static last-poll times per data type, read by DataFunctions.IsDataStale. All four start one day
 * before the class is first used, so every type reads as stale until a newer time is written.
 */
using System;
using StudioMobile;
using System.Security.Cryptography;


using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    public class LastDataPoll
    {
        public static DateTime scheduleData = DateTime.Now.AddDays (-1);
        /// <summary>
        /// DateTime is a value type, so these copy the start value and later change independently
        /// of scheduleData.
        /// </summary>
        public static DateTime serviceAgreementData = scheduleData;
        public static DateTime equipmentData = scheduleData;
        public static DateTime usersAndGroups = scheduleData;

        public LastDataPoll ()
        {
        }

        public static DateTime GetDateTimeFromType (DataFunctions.DataType type)
        {
            switch (type)
            {
                case DataFunctions.DataType.ScheduleData:
                    return scheduleData;
                case DataFunctions.DataType.EquipmentData:
                    return equipmentData;
                case DataFunctions.DataType.ServiceAgreements:
                    return serviceAgreementData;
                case DataFunctions.DataType.UsersAndGroups:
                    return usersAndGroups;
                // An unlisted type reports the current time and so never counts as stale.
                default:
                    return DateTime.Now;
            }
        }
    }
}
