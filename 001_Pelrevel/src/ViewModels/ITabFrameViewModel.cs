/*
 * Tab view model contract: set the current tab index, load an item lazily and asynchronously, and
 * handle the first tab.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public interface ITabFrameViewModel
    {
        void SetCurrentTab(int currentTab);
        Task LazyLoadAsync(object item);
        void OnFirstTab(TabbedFrameItem item);
    }
}
