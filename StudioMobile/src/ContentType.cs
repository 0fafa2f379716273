namespace StudioMobile
{
    /// <summary>
    /// These are the different types of content that can be requested from/saved to the server
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Values follow declaration order, so File is 0 and Project is 1.
        /// </summary>
        File,
        Project
    }
}
