using System;
using System.Threading.Tasks;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Helpers;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Base of the page and cell view models: busy state, first-appearance loading and the title
    /// band (account holder's name and account number).
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        /// <summary>
        /// True until the first load has finished; pages set it again to force a reload on their
        /// next appearance.
        /// </summary>
        public bool FirstAppearanceFlag { get; set; } = true;

        /// <summary>
        /// Runs the load only while FirstAppearanceFlag is set. The flag stays set while the load
        /// runs (loads read it to decide on the busy indicator) and is cleared afterwards.
        /// </summary>
        public async Task DoOnFirstAppearanceAsync(Func<Task> load)
        {
            if (FirstAppearanceFlag)
            {
                await load();
                FirstAppearanceFlag = false;
            }
        }

        /// <summary>
        /// The signed-in account's number (the id of the personal details).
        /// </summary>
        public string AccountNo => BusinessManager.GetPersonalDetails().Id.ToString();

        private string accessNoValidationText;
        public string AccessNoValidationText
        {
            get { return accessNoValidationText; }
            set { accessNoValidationText = value; OnPropertyChanged(nameof(AccessNoValidationText)); }
        }

        private string titleBarText;
        public string TitleBarText
        {
            get { return titleBarText; }
            set { titleBarText = value; OnPropertyChanged(nameof(TitleBarText)); }
        }

        private string titleBarNumber;
        public string TitleBarNumber
        {
            get { return titleBarNumber; }
            set { titleBarNumber = value; OnPropertyChanged(nameof(TitleBarNumber)); }
        }

        public void SetTitleData()
        {
            TitleBarText = BusinessManager.GetPersonalDetails().GetName();
            TitleBarNumber = AccountNo;
        }
    }
}
