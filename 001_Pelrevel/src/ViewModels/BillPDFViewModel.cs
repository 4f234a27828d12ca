using pelrevel.mobile;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Pelrevel.ViewModels;
using Pelrevel.ResX;
using Pelrevel.Controls;
using SelfServicePCL;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Tappable PDF icon for one bill. A tap disables the view, downloads the bill's PDF on a
    /// background task and hands the bytes to the platform save service as "&lt;billId&gt;.pdf".
    /// The finally block enables the view again whether the download succeeds or throws.
    /// </summary>
    internal class BillPDFViewModel : IconLabelViewModel
    {
        public BillPDFViewModel(long billId)
        {
            // The command only starts the task and does not await it, so the tap handler returns
            // at once and any exception that escapes GetBillPDF ends the task without being
            // observed.
            TapCommand = new Command(() =>
            {
                Task.Run(async () =>
                {
                    IsViewEnabled = false;
                    try
                    {
                        await GetBillPDF(billId);
                    }
                    finally
                    {
                        IsViewEnabled = true;
                    }
                });
            });  

            IconSource = "pdf.png";
            IconColor = ColourHelper.PdfIconColour;
            LabelResource = AppResources.DownloadPDF;
        }

        public async Task GetBillPDF(long billId)
        {
            
            // Only API failures are caught and shown as a toast. Any other exception ends the
            // background task without a message.
            try
            {
                HttpResponseMessage httpResponse = null;
                // The business-layer call is synchronous, so it is wrapped in Task.Run and the
                // response is captured through the closure.
                await Task.Run(() => httpResponse = pelrevel.mobile.BusinessLayer.BusinessManager.GetBillPDF(billId));
                string fileName = billId + ".pdf";
                await LoadAndDisplayPDF(httpResponse, fileName);
            }
            catch (ApiCallFailedException)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ApiFailure, pelrevel.mobile.Message.MessageType.Error);
                });
            }
        }

        public async Task<string> LoadAndDisplayPDF(HttpResponseMessage response, string fileName)
        {
            // Reads the whole response body synchronously via .Result. The returned string comes
            // from the save service, and GetBillPDF discards it.
            byte[] szFileBuffer = response.Content.ReadAsByteArrayAsync().Result;
          return  await DependencyService.Get<Pelrevel.Controls.ISaveFile>().SaveFiles(fileName, szFileBuffer);
        }
    }
}
