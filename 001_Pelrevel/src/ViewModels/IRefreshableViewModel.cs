/*
 * A view model that implements this reloads all its data through one awaitable call.
 */
using System.Threading.Tasks;


namespace Pelrevel.ViewModels
{
    public interface IRefreshableViewModel
    {
        Task FetchAllData();
    }
}
