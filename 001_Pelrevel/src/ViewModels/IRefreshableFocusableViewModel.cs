/*
 * Adds to the base refresh contract a FetchAllData overload that takes a focused content id.
 */
namespace Pelrevel.ViewModels
{
    public interface IRefreshableFocusableViewModel : IRefreshableViewModel
    {
        System.Threading.Tasks.Task FetchAllData(string focusedContentId);
    }
}
