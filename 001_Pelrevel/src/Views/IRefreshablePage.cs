/*
 * Page refresh contract: the awaited refresh and AllowRefresh each take an optional content id
 * that defaults to null, and titles refresh separately.
 */
using Pelrevel.ViewModels;
using System.Threading.Tasks;

namespace Pelrevel.Views
{
    public interface IRefreshablePage
    {
        Task RefreshPage(string contentId = null);
        void AllowRefresh(string contentId = null);
        void RefreshTitleData();

    }
}
