/*
 * Renders TemplateCustomTableView as a native ListView with no row dividers and no vertical scroll
 * bar. Both settings are applied each time an element is attached, after the base renderer has
 * created the control.
 */
using Android.App;
using Android.Content;
using Pelrevel;
using Pelrevel.Controls;
using Pelrevel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TemplateCustomTableView), typeof(TemplateCustomTableViewRenderer))]

namespace Pelrevel.Droid.Renderers
{
    public class TemplateCustomTableViewRenderer : ListViewRenderer
    {
        Context _context;

        public TemplateCustomTableViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            Control.Divider = null;

            if (Control != null)
            {
                Control.VerticalScrollBarEnabled = false;
            }
        }
    }
}
