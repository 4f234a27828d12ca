/*
 * Receives the navigation URLs and cancel button click of a hybrid web view.
 */
namespace Pelrevel.ViewModels
{
    public interface IHybridWebViewViewModel
    {
        void HybridWebViewNavigatingAsync(string url);

        void HybridWebViewCancelButtonClick();
    }
}
