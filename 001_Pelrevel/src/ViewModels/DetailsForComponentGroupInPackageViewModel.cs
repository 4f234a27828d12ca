/*
 * Builds the header row for a component group inside a package listing, with its code, name,
 * hierarchy level and, when requested, a "(min X, max Y)" rule label. All decisions happen in the
 * constructor, which copies values from the ComponentGroup and chooses whether the rule label
 * shows. After that, the properties only store values and raise change notifications.
 */
using pelrevel.mobile.BusinessLayer;
using Pelrevel.BusinessLayer.Model;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class DetailsForComponentGroupInPackageViewModel : BaseViewModel
    {
        private string componentGroupCode;
        private string componentGroupName;
        private int minProductsWhenSold;
        private int maxProductsWhenSold;
        private int levelInHierarchy;
        private string minMaxProducts;
        private bool isMinMaxRuleVisible;
        private bool isChangeOptions;

        public string ComponentGroupCode
        {
            get { return componentGroupCode; }
            set { componentGroupCode = value; OnPropertyChanged("ComponentGroupCode"); }
        }

        public string ComponentGroupName
        {
            get { return componentGroupName; }
            set { componentGroupName = value; OnPropertyChanged("ComponentGroupName"); }
        }

        public int MinProductsWhenSold
        {
            get { return minProductsWhenSold; }
            set { minProductsWhenSold = value; OnPropertyChanged("MinProductsWhenSold"); }
        }

        public int MaxProductsWhenSold
        {
            get { return maxProductsWhenSold; }
            set { maxProductsWhenSold = value; OnPropertyChanged("MaxProductsWhenSold"); }
        }

        public int LevelInHierarchy
        {
            get { return levelInHierarchy; }
            set { levelInHierarchy = value; OnPropertyChanged("LevelInHierarchy"); }
        }

        public string MinMaxProducts
        {
            get { return minMaxProducts; }
            set { minMaxProducts = value; OnPropertyChanged("MinMaxProducts"); }
        }

        public bool IsMinMaxRuleVisible
        {
            get { return isMinMaxRuleVisible; }
            set { isMinMaxRuleVisible = value; OnPropertyChanged("IsMinMaxRuleVisible"); }
        }

        public bool IsChangeOptions
        {
            get { return isChangeOptions; }
            set { isChangeOptions = value; OnPropertyChanged("IsChangeOptions"); }
        }

        /// <summary>
        /// Starts true, so the row shows unless a caller hides it.
        /// </summary>
        private bool isProductVisible = true;
        public bool IsProductVisible
        {
            get { return isProductVisible; }
            set { isProductVisible = value; OnPropertyChanged("IsProductVisible"); }
        }

        /// <summary>
        /// Both flags default to false. A plain call yields a row with no rule label,
        /// MinProductsWhenSold and MaxProductsWhenSold left at 0, and MinMaxProducts left null.
        /// </summary>
        public DetailsForComponentGroupInPackageViewModel(ComponentGroup componentGroup , int levelInHierarchy, 
            bool showMinMaxRule=false, bool isChangeOptions=false)
        {
            ComponentGroupCode = componentGroup.CompGroupCode;
            ComponentGroupName = componentGroup.CompGroupName;
            LevelInHierarchy = levelInHierarchy;

            if (showMinMaxRule)
            {
                MinProductsWhenSold = componentGroup.MinProductsWhenSold;
                MaxProductsWhenSold = componentGroup.MaxProductsWhenSold;

                // A group limited to exactly one product (min 1, max 1) gets no label. Any other
                // pair passes this test, for example min 0 max 1, or min 1 max 3.
                if (MinProductsWhenSold != 1 || MaxProductsWhenSold != 1)
                {
                    // A maximum of 0 or less also suppresses the label, so min 2 max 0 shows
                    // nothing.
                    if (MaxProductsWhenSold > 0)
                    {
                        // The label appears only if at least one product in the group allows
                        // add/remove. The loop stops at the first such product because the text
                        // doesn't depend on which one it is. With min 1 max 3 the label reads
                        // "(min 1, max 3)".
                        foreach (ProductDetailItem product in componentGroup.Products)
                        {
                            if (product.addRemoveAllowed)
                            {
                                MinMaxProducts = "(min " + MinProductsWhenSold.ToString() + ", max " + MaxProductsWhenSold.ToString() + ")";
                                IsMinMaxRuleVisible = true;
                                break;
                            }
                        }
                    }
                }
            }

            IsChangeOptions = isChangeOptions;
        }
    }
}
