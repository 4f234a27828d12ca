/*
 * Declares an internal list view that adds nothing to its TemplateListView base.
 */
using ListItem = Xamarin.Forms.ViewCell;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Pelrevel.Controls
{
    internal class ServicesListView:TemplateListView
    {
       
        /// <summary>
        /// Only the base parameterless constructor runs.
        /// </summary>
        public ServicesListView()
        {
          
        }

      
    }



    
}
