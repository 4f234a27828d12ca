/*
 * Validates a network setting entered in a content view and passes it to a view model to save. The
 * Submit handler takes the first NetworkAction from the tapped button's CommandParameter and reads
 * that action's first parameter definition. It checks the value against the definition's regex,
 * and for password fields also against the confirmation text, before calling UpdateNeworkSetting.
 * A failed check shows an info toast instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkCellPage : ContentView
    {
        /// <summary>
        /// One view model per view, created in the constructor and shared by every successful
        /// Submit.
        /// </summary>
        NetworkSettingViewModel network;
        public NetworkCellPage()
        {
            try
            {
                InitializeComponent();
                this.network = new NetworkSettingViewModel();
            }
            catch (Exception ex)
            {
            }
        }

        void Submit(object sender, EventArgs e)
        {
            try
            {
                // Only the first action in the button's list is submitted; the cast requires the
                // CommandParameter to be a List<NetworkAction>.
                var param = ((List<NetworkAction>)((Button)sender).CommandParameter).FirstOrDefault();
                var pd = param?.ParamDefs?.FirstOrDefault();

                // With no action, parameter definition or regex, validation is skipped and the
                // value is submitted directly, so param may be null at that call.
                if (!string.IsNullOrEmpty(pd?.regex))
                {
                    if (pd.IsTypePassword)
                    {
                        // The value must equal the confirmation text exactly, case included,
                        // before the regex is tried; the regex match itself ignores case.
                        if (pd.ConfirmPasswordText == pd?.CurrentValue)
                        {
                            if (Regex.IsMatch(pd?.CurrentValue, pd?.regex, RegexOptions.IgnoreCase))
                            {
                                network.UpdateNeworkSetting(param);
                            }
                            else
                            {
                                DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.PleaseFillValidPassword, pelrevel.mobile.Message.MessageType.Info);
                            }
                        }
                        else
                        {
                            DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.Passworddonotmatch, pelrevel.mobile.Message.MessageType.Info);
                        }
                    }
                    else
                    {
                        if (Regex.IsMatch(pd?.CurrentValue, pd?.regex, RegexOptions.IgnoreCase))
                        {
                            network.UpdateNeworkSetting(param);
                        }
                        else
                        {
                            DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.PleaseFillValidPassword, pelrevel.mobile.Message.MessageType.Info);
                            return;
                        }
                    }

                }
                else
                {
                    network.UpdateNeworkSetting(param);
                }

            }
            catch (Exception ex)
            {
            }
        }
    }
}
