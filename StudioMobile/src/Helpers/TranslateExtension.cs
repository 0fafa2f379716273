/*
 * XAML markup extension that looks up Text as a key in the app's resource strings for the device
 * culture and turns "\n" into Environment.NewLine. A missing key falls back to Text itself, and a
 * null Text gives an empty string.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Globalization;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;

using StudioMobile;
using StudioMobile.Models;

namespace StudioMobile.Helpers
{
	[ContentProperty ("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		readonly CultureInfo ci;
		const string ResourceId = "StudioMobile.Resx.AppResources";


		public TranslateExtension ()
		{
			// The culture is read once, at creation, from the platform ILocalize service.
			ci = DependencyService.Get<ILocalize> ().GetCurrentCultureInfo ();
		}

		public string Text { get; set; }

		public object ProvideValue (IServiceProvider serviceProvider)
		{
			if (Text == null)
				return "";
			
			var rm = new ResourceManager (ResourceId, typeof (TranslateExtension).GetTypeInfo ().Assembly);

			var translation = rm.GetString (Text, ci)?.Replace("\n", Environment.NewLine);

			if (translation == null)
			{
				translation = Text;
			}

			return translation;
		}


	}
}
