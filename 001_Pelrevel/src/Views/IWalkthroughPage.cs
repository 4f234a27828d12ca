/*
 * Returns the untyped list of items that a walkthrough page shows.
 */
using System.Collections.Generic;

namespace Pelrevel.Views
{
    public interface IWalkthroughPage
    {
        List<object> GetWalkthroughItems();
    }
}
