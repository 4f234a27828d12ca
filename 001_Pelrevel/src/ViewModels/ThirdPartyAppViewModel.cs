/*
 * Loads the third-party app list from the business layer, orders it by sequence number and exposes
 * it as a bindable collection.
 */
using Pelrevel.BusinessLayer.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Pelrevel.ViewModels
{
    public class ThirdPartyAppViewModel :BaseViewModel
    {
        private ObservableCollection<ThirdPartyApp> _moreAppItems;
        public ObservableCollection<ThirdPartyApp> MoreAppItems
        {
            get { return _moreAppItems; }
            set
            {
                _moreAppItems = value;
                OnPropertyChanged("MoreAppItems");
            }
        }

        public void FetchMoreApps()
        {
            try
            {
                List<ThirdPartyApp> thirdPartyApp = pelrevel.mobile.BusinessLayer.BusinessManager.GetMoreApp().thirdPartyApps;
                // The null-conditional leaves result null when the response has no app list; the
                // ObservableCollection constructor then throws, the empty catch absorbs it, and
                // MoreAppItems keeps its previous value.
                List<ThirdPartyApp> result = thirdPartyApp?.OrderBy(x => x.seqNo).ToList();
                MoreAppItems = new ObservableCollection<ThirdPartyApp>(result);
            }
            catch (Exception)
            {

            }
        }
    }
}
