/*
 * XAML markup extension that loads an embedded image from this assembly by prefixing Source with
 * the images resource path. For example, "logo.png" becomes "StudioMobile.Images.logo.png"; a null
 * Source gives null.
 */
using System;
using System.Reflection;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    [ContentProperty ("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue (IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            return ImageSource.FromResource ("StudioMobile.Images." + Source, typeof (ImageResourceExtension).GetTypeInfo ().Assembly);
        }
    }
}
