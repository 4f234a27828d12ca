/*
 * Adds no members of its own: it passes the callback to RadioCheckOptionViewModel and inherits all
 * its behaviour.
 */
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Models;
using System;

namespace Pelrevel.ViewModels
{
    public class AddToInvoiceViewModel : RadioCheckOptionViewModel
    {
        public AddToInvoiceViewModel
            (Action<RadioCheckOptionViewModel> methodName)
            : base(methodName)
        {
        }
    }
}
