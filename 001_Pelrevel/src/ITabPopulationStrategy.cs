/*
 * Supplies the list of pages that fill a tabbed container.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pelrevel
{
    public interface ITabPopulationStrategy
    {
        List<Page> GetTabs();
    }
}
