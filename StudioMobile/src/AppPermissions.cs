/*
 * Holds app feature flags. BuildFromLicense turns a license's module string into module flags and
 * marks that step done. The view flags and the three-state PermissionsUpdated status sit alongside
 * for other code to set.
 */
using System;
using System.Linq;
using EvdaVia.MobileWebService;

namespace StudioMobile
{
    public class AppPermissions
    {
        public enum PermissionStatus { NotUpdated, Checking, Updated }

        public bool CanViewSchedule = false;
        public bool CanViewProjects = false;
        public bool CanViewEquipment = false;

        public bool HasScheduleModule = false;
        public bool HasProjectsModule = false;
        public bool HasEquipmentModule = false;

        public bool LicensePermissionsUpdated = false;
        public PermissionStatus PermissionsUpdated = PermissionStatus.NotUpdated;

        /// <summary>
        /// Each module is found by a case-insensitive substring test, so "schedule;equipment" sets
        /// HasScheduleModule and HasEquipmentModule. Flags only turn true here and are never
        /// cleared.
        /// </summary>
        public void BuildFromLicense(SwQtMobileLicenseInformation licenseInfo)
        {
            if (licenseInfo.Modules.ToUpper().Contains("SCHEDULE"))
            {
                this.HasScheduleModule = true;
            }

            if (licenseInfo.Modules.ToUpper().Contains("PROJECTS"))
            {
                this.HasProjectsModule = true;
            }

            if (licenseInfo.Modules.ToUpper().Contains("EQUIPMENT"))
            {
                this.HasEquipmentModule = true;
            }

            this.LicensePermissionsUpdated = true;
        }
    }

}
