/*
 * Runs an SQL select through the mobile web service and turns the first result collection into
 * rows, with caller hooks around the work. LoadDynamicData turns each row into a DynamicItem of
 * strings, while LoadDynamicDataDynamicProperty keeps the raw dynamic objects. Hooks run in a
 * fixed order: pre-processing before the request, per-row or per-property hooks while reading,
 * then post-processing once whether or not rows came back. A failure while reading rows is logged
 * and the rows read so far are returned. IsDataStale, with LastDataPoll, tells whether a data type
 * is due for reloading.
 */
using EvdaVia.DynamicObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    public class DataFunctions
    {
        public enum DataType
        {
            ScheduleData,
            EquipmentData,
            ServiceAgreements,
            UsersAndGroups
        }

        public static bool IsDataStale (DataFunctions.DataType type)
        {
            // Data counts as stale from 15 minutes after its last poll; for example, a poll at
            // 10:00 is stale at 10:15 or later. LastDataPoll starts each time a day back, so the
            // first check reports stale.
            var earliestToWait = LastDataPoll.GetDateTimeFromType (type).AddMinutes (15.0);
            var shouldReload = earliestToWait <= DateTime.Now;

            return shouldReload;
        }

        /// <summary>
        /// Hook signatures for the loaders. AlternateProcessing gets the result list by ref so it
        /// can add, skip or swap rows itself.
        /// </summary>
        public delegate void PreProcessing ();
        public delegate void PostProcessing ();
        public delegate void AdditionalProcessing (SwQtDynamicPropertyInstance prop);
        public delegate void AlternateProcessing (ref List<SwQtDynamicObject> dataList, SwQtDynamicObject dynObj);

        public static async Task<ObservableCollection<DynamicItem>> LoadDynamicData (string sqlSelect, PreProcessing preProcessing, AdditionalProcessing addtlProcessing, PostProcessing postProcessing)
        {
            ObservableCollection<DynamicItem> ocReturnData = new ObservableCollection<DynamicItem> ();
            if (preProcessing != null)
            {
                // Pre-processing runs on a thread-pool thread and is awaited before the request is
                // sent.
                await Task.Run (() => preProcessing ());
            }

            var mds = new MobileService.MobileDataService (GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);

            var data = await mds.GetDataTableForSql (sqlSelect, App.CurrentUserInfo.CustomerAccountNumberInt ());
            // Only the first data collection is read. A null result, or one with no collections,
            // skips straight to post-processing.
            if (data != null && data.DataCollections.Count > 0)
            {   //Fill our working data object with collection...
                try
                {
                    foreach (SwQtDynamicObject dynObj in data.DataCollections[0].Data)
                    {
                        DynamicItem nextLine = new DynamicItem ();
                        foreach (SwQtDynamicPropertyInstance dynProp in dynObj.Properties)
                        {
                            // Each property becomes a key holding its string form, or null when
                            // the value is null. A repeated property name makes Add throw, which
                            // the catch logs, and the remaining rows are not read.
                            nextLine.Item.Add (dynProp.Name, dynObj[dynProp.Name]?.ToString ());
                            //pretty uncool design i know but...
                            if (addtlProcessing != null)
                            {
                                // The hook gets the property definition, not the row, and is
                                // called once per property of every row.
                                addtlProcessing (dynProp);
                            }
                        }
                        ocReturnData.Add (nextLine);
                    }
                }
                catch (Exception e)
                {
                    GlobalFunctions.LogError ("DataFunctions.LoadDynamicData", e, sqlSelect);
                }
                finally
                {
                    if (postProcessing != null)
                    {
                        // Placed in finally so post-processing also runs when reading failed.
                        await Task.Run (() => postProcessing ());
                    }
                }


            }
            else if (postProcessing != null)
            {   //No data, but what pre-processing set up still needs finishing...
                await Task.Run (() => postProcessing ());
            }

            return ocReturnData;
        }

        public static async Task<List<SwQtDynamicObject>> LoadDynamicDataDynamicProperty (string sqlSelect, PreProcessing preProcessing, AlternateProcessing altProcessing, AdditionalProcessing addtlProcessing, PostProcessing postProcessing)
        {
            List<SwQtDynamicObject> ocReturnData = new List<SwQtDynamicObject> ();
            if (preProcessing != null)
            {
                // Unlike LoadDynamicData, the hooks here run directly on the caller's context, not
                // through Task.Run.
                preProcessing ();
            }

            var mds = new MobileService.MobileDataService (GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);

            var data = await mds.GetDataTableForSql (sqlSelect, App.CurrentUserInfo.CustomerAccountNumberInt ());
            if (data != null && data.DataCollections.Count > 0)
            {   //Fill our working data object with collection...
                try
                {
                    foreach (SwQtDynamicObject dynObj in data.DataCollections[0].Data)
                    {
                        if (altProcessing != null)
                        {
                            // When given, the alternate hook alone decides what goes into the list
                            // for each row. Otherwise the row object is added unchanged.
                            altProcessing (ref ocReturnData, dynObj);
                        }
                        else
                        {
                            ocReturnData.Add (dynObj);
                        }
                    }
                }
                catch (Exception e)
                {
                    GlobalFunctions.LogError ("DataFunctions.LoadDynamicDataDynamicProperty", e, sqlSelect);
                }
                finally
                {
                    if (postProcessing != null)
                    {
                        postProcessing ();
                    }
                }


            }
            else if (postProcessing != null)
            {   //No data, but what pre-processing set up still needs finishing...
                postProcessing ();
            }
            return ocReturnData;
        }
    }
}
