/*
 * Shows a value as label text and as a QR code image, and shows a localized error description
 * instead of the image when encoding throws.
 */
using System;
using System.IO;
using Pelrevel.ResX;
using QRCoder;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenerateQRCodePage : ContentPage
    {
        public GenerateQRCodePage(string QRValue)
        {
            InitializeComponent();
            lblAccountNumber.Text = QRValue;
            try
            {
                // Each QR module is drawn 20 pixels wide.
                byte[] png = new PngByteQRCode(QRCodeGenerator.GenerateQrCode(QRValue, QRCodeGenerator.ECCLevel.Q)).GetGraphic(20);
                // The factory wraps the same bytes in a new stream on each call, so the image can
                // be loaded again.
                imgQRCode.Source = ImageSource.FromStream(() => new MemoryStream(png));
            }
            catch (Exception)
            {
                lblQRCodeError.Text = AppResources.GenerateQRCodeErrorDescr;
            }
        }
    }
}
