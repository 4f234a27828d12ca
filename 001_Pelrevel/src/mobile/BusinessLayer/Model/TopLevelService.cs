/*
 * Holds one top-level network service with its actions, code, display name and validity flag.
 * Assigning actions scans each action's parameters and clears IsButton when an action has exactly
 * one boolean parameter. IsButton starts true, and nothing here sets it back to true, even if
 * actions are reassigned. Isvalid raises PropertyChanged for bound views.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using Pelrevel.Helpers;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class TopLevelService : BusinessEntityBase, INotifyPropertyChanged
    {
        private List<NetworkAction> _actions;
        private bool _isvalid;

        [TextBlob("actionsBlobbed")]
        public List<NetworkAction> actions
        {
            get => _actions;
            set
            {
                _actions = value;
                if (_actions == null)
                    return;

                foreach (var item in actions)
                {
                    foreach (var param in item?.ParamDefs ?? Enumerable.Empty<ParamDef>())
                    {
                        // Example: an action with a single ParamDef coded "Boolean" sets IsButton
                        // false, while an action with two boolean ParamDefs leaves it true. A null
                        // list returns early, and null items or ParamDefs are skipped.
                        if (item.ParamDefs?.Count() == 1)
                            if (param?.referenceDataTypeCode?.ToLower() == "boolean")
                            {
                                IsButton = false;
                            }
                    }
                }
            }
        }

        public string actionsBlobbed { get; set; }

        public bool IsButton { get; set; } = true;

        public string code { get; set; }

        public bool Isvalid
        {
            get => _isvalid;
            set
            {
                _isvalid = value;
                OnPropertyChanged("Isvalid");
            }
        }

        [TextBlob("serviceIndexesBlobbed")]
        public dynamic serviceIndexes { get; set; }

        public string serviceIndexesBlobbed { get; set; }
        public string networkServiceDisplayName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
