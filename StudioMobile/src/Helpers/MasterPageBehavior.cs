namespace StudioMobile.Helpers
{
    public enum MasterPageBehavior
    {
        /// <summary>Uses default master-detail behavior based on device type.</summary>
        Default,
        /// <summary>Uses popover master-detail behavior regardless of device type.</summary>
        Popover,
        /// <summary>Uses split master-detail behavior regardless of device type.</summary>
        Split,
        /// <summary>Uses split master-detail behavior on landscape orientations; popover on portrait orientations.</summary>
        SplitOnLandscape,
        /// <summary>Uses split master-detail behavior on portrait orientations; popover on landscape orientations.</summary>
        SplitOnPortrait,
    }
}
