/*
 * Registers a plain ViewRenderer for ClippableContentView on Android. It adds no drawing or
 * clipping of its own, so the base renderer's behavior applies.
 */
using Android.Content;
using Android.Graphics;
using AView = Android.Views.View;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Pelrevel.Droid.Renderers;
using Pelrevel.Controls;

[assembly: ExportRenderer(typeof(ClippableContentView), typeof(ClippableContentViewRenderer))]
namespace Pelrevel.Droid.Renderers
{
	public class ClippableContentViewRenderer : ViewRenderer
	{
		public ClippableContentViewRenderer(Context context) : base(context)
		{
		}
	}
}
