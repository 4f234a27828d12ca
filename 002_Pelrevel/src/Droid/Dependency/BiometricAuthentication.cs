/*
 * Registers an Android implementation of IBiometricAuthentication with the Xamarin.Forms
 * dependency service. Authenticate casts the foreground activity from CrossCurrentActivity to
 * MainActivity and hands the prompt texts to it, so a MainActivity must be the current activity
 * when it is called.
 */
using Android.Content.PM;
using Android.Hardware.Fingerprints;
using Android.OS;
using AndroidX.Biometric;
using AndroidX.Core.Content;
using Pelrevel.Droid.Dependency;
using Pelrevel.Services.BiometricAuthentication;
using Java.Security;
using Javax.Crypto;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Security.Cryptography;
using SelfServicePCL;
using Java.Lang;
using Android.Content;

[assembly: Dependency(typeof(BiometricAuthentication))]
namespace Pelrevel.Droid.Dependency
{
    public class BiometricAuthentication : IBiometricAuthentication
    {
        public void Authenticate(string Title, string Description, string CancelButtonText)
        {
            // Uses the running MainActivity instance.
            MainActivity mainActivity = (MainActivity)CrossCurrentActivity.Current.Activity;
            // The three texts pass through unchanged, and Authenticate returns void, so callers do
            // not get the prompt's outcome from this method.
            mainActivity.authenticateWithBiometrics(Title,Description,CancelButtonText);
        }

        public void CheckBiometricAvailability()
        {
        }


    }
}
