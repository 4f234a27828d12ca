using Android.Text.Method;
using Android.Views;
using Android.Widget;
using pelrevel.mobile.droid;
using Xamarin.Forms.Platform.Android;
using Resource = Pelrevel.Droid.Resource;

[assembly: Xamarin.Forms.ExportEffect(typeof(ShowHidePassEx.Droid.Effects.ShowHidePassEffect), "ShowHidePassEffect")]
namespace ShowHidePassEx.Droid.Effects
{
    public class ShowHidePassEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Let's check if password visibility toggle is on
            if (string.Equals(Pelrevel.CoreSettings.Current.ShowHidePasswordYN, "Y", System.StringComparison.CurrentCultureIgnoreCase))
            {
                ConfigureControl();
            }
        }

        protected override void OnDetached()
        {

        }
        void ConfigureControl()
        {
            EditText editText = (EditText)Control;

            //Let's position show/hide password icon to right position of entry
            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.password_reveal_asset_library_white, 0);

            // set Toggle password visibility action on toggle icon
            editText.SetOnTouchListener(new OnDrawableTouchListener());
        }
    }

    /// <summary>
    /// Password visibility OnTouch Listener
    /// </summary>
    public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// Show or Hide password based on toggle password visibility state
        /// </summary>
        /// <param name="v">View</param>
        /// <param name="e">Event</param>
        public bool OnTouch(View v, MotionEvent e)
        {
            // Check TouchView is editText && MotionEvent is Up
            if (v is EditText && e.Action == MotionEventActions.Up)
            {
                EditText editText = (EditText)v;
                // Check the touch, in the entry's own coordinates, is on the password toggle icon at its right end
                if (e.GetX() >= (editText.Width - editText.GetCompoundDrawables()[2].Bounds.Width()))
                {
                    // Check Current Transformation Method is PasswordTransformationMethod or not
                    if (editText.TransformationMethod == null)
                    {
                        //Hide password
                        editText.TransformationMethod = PasswordTransformationMethod.Instance;
                        editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.password_reveal_asset_library_white, 0);
                    }
                    else
                    {
                        //Show Password
                        editText.TransformationMethod = null;
                        editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.eye_asset_library_white, 0);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
