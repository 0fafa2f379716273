namespace StudioMobile.Helpers
{
    /// <summary>
    /// Class that contains properties for a line in a cell (or Top/Bottom text line)
    /// </summary>
    public partial class LineProperties
    {
        /// <summary>
        /// Font Family 
        /// </summary>
        /// <value>The name of the font.</value>
        public string FontFamily { get; set; }
        /// <summary>
        /// Font Attributes
        /// </summary>
        /// <value>The font attributes.</value>
        public Xamarin.Forms.FontAttributes FontAttributes { get; set; }
        /// <summary>
        /// Font Color
        /// </summary>
        /// <value>The font color.</value>
        public Xamarin.Forms.Color FontColor { get; set; }
        /// <summary>
        /// Font Size
        /// </summary>
        /// <value>The size of the font.</value>
        public double FontSize { get; set; }
    }
}
