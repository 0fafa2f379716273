namespace StudioMobile.Helpers
{
	public enum PropPageType { Node, File } // We use this enum to pass the type of node that needs to process data on the shared components of the App.
	public enum PerfType { WCF, Sort, StoreData, Filter, AddView }
	/// <summary>
	/// Project is 0 here, while PropPageType starts with Node.
	/// </summary>
	public enum PFPageType { Project, File }
}
