/*
 * XAML markup extension that replaces its Text with the matching string from the AppResources
 * resource set for CultureInfo.CurrentCulture. A missing key returns the key itself, and a null
 * Text returns null. Each lookup creates a new ResourceManager over this assembly.
 */
using System;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel
{
    [ContentProperty(nameof(Text))]
    public class ResourceTranslator : IMarkupExtension
    {

        const string ResourceId = "Pelrevel.Resx.AppResources";
        public string Text { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return null;
            }

            var resManager =     new System.Resources.ResourceManager(ResourceId,
                               typeof(ResourceTranslator).GetTypeInfo().Assembly);
            return resManager.GetString(Text,
                                        System.Globalization.CultureInfo.CurrentCulture) ?? Text;


        }
    }
}
