/*
 * Builds fixed sample expense data once, in the static constructor. It makes four records, January
 * to April, with the same Discounts, Rental and MiscCharges; only the month differs. DataItems is
 * exposed as an IList, backed by an ObservableCollection, and only the class itself can replace
 * it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelrevel.Models
{
   public  class SampleData
    {
        public static IList<ExpensesinMonth> DataItems { private set; get; }
        /// <summary>
        /// Each month object is shared by reference, so changing it through one record changes what
        /// every holder sees.
        /// </summary>
        static readonly SelectMonth January = new SelectMonth()
        {
            MonthId = 1,
            MonthTitle = "January"
        };
        static readonly SelectMonth Febrauary = new SelectMonth()
        {
            MonthId = 2,
            MonthTitle = "Febrauary"
        };
        static readonly SelectMonth March = new SelectMonth()
        {
            MonthId = 3,
            MonthTitle = "March"
        };
        static readonly SelectMonth April = new SelectMonth()
        {
            MonthId = 4,
            MonthTitle = "April"
        };
        static SampleData()
        {
            DataItems = new ObservableCollection<ExpensesinMonth>
            {
                new ExpensesinMonth()
                {
                    // The amounts are strings. OneOff, Usage and MiscCredit are left null in every
                    // record.
                    Discounts="200",
                    Rental = "2000",
                    MiscCharges = "100",
                    MonthCategory = January
                },
                new ExpensesinMonth()
                {
                    Discounts="200",
                    Rental = "2000",
                    MiscCharges = "100",
                    MonthCategory = Febrauary
                },
                new ExpensesinMonth()
                {
                    Discounts="200",
                    Rental = "2000",
                    MiscCharges = "100",
                    MonthCategory = March
                },
                new ExpensesinMonth()
                {
                    Discounts="200",
                    Rental = "2000",
                    MiscCharges = "100",
                    MonthCategory = April
                },

            };
        }
    }
}
