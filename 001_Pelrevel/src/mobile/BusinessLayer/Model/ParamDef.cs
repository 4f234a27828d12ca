/*
 * Describes one input parameter of a network action and works out which UI control shows it.
 * Setting CurrentValue recomputes IsTrue. Assigning ReferenceDataTypeList chooses a switch or a
 * picker, and for a picker it also finds the selected index. IsDate, IsInteger, IsTypePassword and
 * IsEntry are computed on each read. CurrValIndex is worked out only when the list is assigned, so
 * CurrentValue must already hold its value at that point.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using Pelrevel;
using Pelrevel.Helpers;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class ParamDef : BusinessEntityBase, INotifyPropertyChanged
    {
        public string CurrentValue
        {
            get => currentValue;
            // IsTrue is set when the value equals one of the comma-separated enabling keys,
            // ignoring case. Null or empty always clears
            // IsTrue.
            set
            {
                currentValue = value;
                if (string.IsNullOrEmpty(currentValue))
                {
                    IsTrue = false;
                }
                else
                {
                    var enablingKeys = Constants.SwitchUIControlEnablingKeys;
                    // Example: with enabling keys "y, yes", the value " YES " trims to "YES" and
                    // matches "yes" ignoring case, so IsTrue becomes true. A null key string gives
                    // false.
                    IsTrue = enablingKeys != null && enablingKeys.Split(',').Where(x => string.Equals(x.Trim(), currentValue.Trim(), StringComparison.OrdinalIgnoreCase)).Count() > 0 ? true : false;
                }
            }
        }

        /// <summary>
        /// Calls type.ToLower() with no null check, so type must be set. Convert.ToDateTime parses
        /// with the current culture, returns DateTime.MinValue for null and throws FormatException
        /// for text it cannot parse.
        /// </summary>
        public DateTime CurrentDate => type.ToLower() == Constants.D ? Convert.ToDateTime(currentValue) : DateTime.Now;
        public bool isMandatory { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        public bool readOnly { get; set; }

        /// <summary>
        /// SQLiteNetExtensions' TextBlob serializes this property into the named string column, and
        /// the other Blobbed pairs below work the same way.
        /// </summary>
        [TextBlob("referenceDataTypeCodeBlobbed")]
        public string referenceDataTypeCode { get; set; }

        public string referenceDataTypeCodeBlobbed { get; set; }

        [TextBlob("referenceDataTypeListBlobbed")]
        public List<ReferenceDataTypeList> ReferenceDataTypeList
        {
            get => _referenceDataTypeList;
            set
            {
                _referenceDataTypeList = value;
                // If the reference code or the list is null, IsSwitch and IsPicker keep their
                // previous values.
                if (referenceDataTypeCode != null && _referenceDataTypeList != null)
                {
                    // The code is lowercased first, so "Boolean" also makes a switch. A switch
                    // gets no CurrValIndex.
                    if (referenceDataTypeCode.ToLower() == "boolean")
                    {
                        IsSwitch = true;
                        IsPicker = false;
                    
                    }
                    else
                    {
                        IsSwitch = false;
                        IsPicker = true;
                        // Uses currentValue as it is now; changing CurrentValue later does not
                        // move the index.
                        CurrValIndex = GetCurrentValueIndex(currentValue, ReferenceDataTypeList);
                    }
                }
            }
        }
 

        public string referenceDataTypeListBlobbed { get; set; }
        public int CurrValIndex { get; set; }
        public string type { get; set; }

        [TextBlob("udfKeyBlobbed")]
        public dynamic udfKey { get; set; }

        public string udfKeyBlobbed { get; set; }
        public bool IsSwitch { get; set; }
        public bool IsPicker { get; set; }
        [JsonProperty("paramDisplayName")] public string ParamDisplayName { get; set; }

        public string regex { get; set; }

        private List<ReferenceDataTypeList> _referenceDataTypeList;
        private string _confirmPasswordText;
        private string currentValue;
        private bool isTrue;

        public string ConfirmPasswordText
        {
            get => _confirmPasswordText;
            set
            {
                _confirmPasswordText = value;
                OnPropertyChanged("ConfirmPasswordText");
            }
        }

        public bool IsTrue
        {
            get => isTrue;
            set
            {
                isTrue = value;
                OnPropertyChanged(nameof(IsTrue));
            }
        }





        public bool IsDate => type?.ToLower() == Constants.D ? true : false;

        public bool IsInteger => type?.ToLower() == Constants.I ? true : false;

        /// <summary>
        /// Name.ToLower() runs only after the earlier conditions hold, so Name must be non-null for
        /// string parameters that have no reference code.
        /// </summary>
        public bool IsTypePassword => referenceDataTypeCode == null && !IsSwitch && !IsPicker && type?.ToLower() == Constants.S && Name.ToLower() == CoreSettings.Current.NetworkServicePasswordFieldIdentifierKey.ToLower();
        

            /// <summary>
            /// IsTypePassword is excluded, so a string parameter is either an entry or a password
            /// field, never both.
            /// </summary>
            public bool IsEntry => referenceDataTypeCode == null && !IsSwitch && !IsTypePassword && !IsPicker && type?.ToLower() == Constants.S;

        /// <summary>
        /// Returns the position of the first item whose Value equals currentValue, compared
        /// case-sensitively, or 0 if none matches. Example: for values A, B, C, "B" gives 1, and
        /// "D" gives 0, the same result as a match on A. The list must not be null.
        /// </summary>
        private int GetCurrentValueIndex(string currentValue, List<ReferenceDataTypeList> refDataTypeList)
        {
            var index = 0;
            foreach (ReferenceDataTypeList refDT in refDataTypeList)
            {
                if (refDT.Value == currentValue)
                {
                    index = refDataTypeList.IndexOf(refDT);
                    break;
                }

                if (string.IsNullOrEmpty(currentValue))
                    index = 0;
            }
            return index;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copies the handler into a local first, so a subscriber removed between the check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [Preserve(AllMembers = true)]
    public class ReferenceDataTypeList : BusinessEntityBase
    {
        [JsonProperty("key")] public string Key { get; set; }
        [JsonProperty("value")] public string Value { get; set; }
    }
}
