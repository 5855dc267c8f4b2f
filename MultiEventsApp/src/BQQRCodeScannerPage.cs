/*
 * Shows a user's history of scanned web links and scans new QR codes. When a connection is
 * present, the history is loaded from the server into urllist both on construction and each time
 * the page appears; otherwise an error panel is shown. A scan pushes a scanner page, then pops it
 * on the first result. If the result is a link, the page opens it, sends it to the server, appends
 * it to urllist and rebinds the list view. Selecting a listed entry opens its address.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;
using Color = Xamarin.Forms.Color;
using Plugin.Connectivity;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;

namespace MultiEventsApp
{
    public partial class BQQRCodeScannerPage : BQParentPage
    {
        /// <summary>
        /// Scan history shared by loading and scanning; each load replaces it and each accepted
        /// scan appends to it, and it stays null until one of these happens.
        /// </summary>
        List<BQScannedUrl> urllist;

        /// <summary>
        /// getUrlList is async void and not awaited, so construction finishes before the history
        /// arrives.
        /// </summary>
        public BQQRCodeScannerPage()
        {
            InitializeComponent();

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                getUrlList(Common.newUser.ID);
            }
            else
            {
                stackLayoutError.IsVisible = true;
                this.lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
            }
        }

        /// <summary>
        /// The selected item must be a BQScannedUrl whose scanUrl is an absolute address, since new
        /// Uri throws otherwise; offline, nothing opens and the error panel shows.
        /// </summary>
        void qrScannerListViewOnItemSelected(Object sender, SelectedItemChangedEventArgs e)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                BQScannedUrl url =(BQScannedUrl) e.SelectedItem;
                Device.OpenUri(new Uri(url.scanUrl));
            }
            else
            {
                stackLayoutError.IsVisible = true;
                this.lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
            }
        }

        async void OnScanClicked(object sender, EventArgs e)
        {
            var scanPage = new ZXingScannerPage();

            await Navigation.PushAsync(scanPage);

            scanPage.OnScanResult += (result) =>
            {
                // Stops scanning so later frames raise no further results while the page is being
                // popped.
                scanPage.IsScanning = false;
                string data = "";

                // UI navigation and view updates are marshalled to the main thread from the result
                // callback.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();

                    // Any text containing "http" or "www" anywhere that makes an absolute address
                    // counts as a link. Offline, such a result is dropped without a message.
                    if ((result.Text.Contains("http") || result.Text.Contains("www")) && Uri.TryCreate(result.Text.StartsWith("www") ? "http://" + result.Text : result.Text, UriKind.Absolute, out _))
                    {
                        if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                        {
                            if (result.Text.StartsWith("www"))
                            {
                                data = "http://" + result.Text;
                            }
                            else
                            {
                                data = result.Text;
                            }
                            Device.OpenUri(new Uri(data));
                            BQScannedUrl url = new BQScannedUrl();
                            url.userId = Common.newUser.ID;
                            url.applicationId = Constants.Parse_ApplicationId;
                            url.scanUrl = data;

                            // The entry is added to the list whatever the server returns.
                            await App.ParseApiManagerObject.sendQRScannerUrlAsync(url);

                            // Still null if no load has completed, for example when the page
                            // opened offline or the load failed.
                            if (urllist == null)
                            {
                                urllist = new List<BQScannedUrl>();
                            }
                            urllist.Add(url);

                            qrScannerListView.BeginRefresh();
                            // Binding a new copy makes the view pick up the appended item.
                            qrScannerListView.ItemsSource = urllist.ToList();
                            qrScannerListView.IsVisible = true;
                            lblNoQRCodeList.IsVisible = false;
                            qrScannerListView.EndRefresh();


                        }
                       
                    }
                    else
                    {
                        // Text with neither marker, or that does not form an absolute address, is
                        // shown in an alert.
                        await DisplayAlert("Invalid URL!", result.Text, "OK");
                    }
                });
            };
        }

        /// <summary>
        /// Callers do not wait for this; any failure, including a null result reaching Count, is
        /// caught and leaves the views as they were.
        /// </summary>
        public async void getUrlList(string userId)
        {
            activityIndicaor.IsVisible = true;
            try
            {
                this.urllist = await App.ParseApiManagerObject.GetPreviousScanListAsync(userId);

                if (urllist.Count > 0)
                {
                    qrScannerListView.IsVisible = true;
                    lblNoQRCodeList.IsVisible = false;
                    qrScannerListView.ItemsSource = urllist.ToList();
                }
                else
                {
                    lblNoQRCodeList.IsVisible = true;
                    qrScannerListView.IsVisible = false;
                }
            }
            catch (Exception)
            {
                activityIndicaor.IsVisible = false;
            }
            // Reached on both the success and failure paths, so the indicator is always hidden at
            // the end.
            activityIndicaor.IsVisible = false;
        }

        public void MenuClicked(object sender, EventArgs e)
        {
            // Opens the side menu by presenting the shared menu page.
            Common.menuPage.IsPresented = true;
        }

        /// <summary>
        /// Also runs when the scanner page is popped, so the history is reloaded from the server
        /// after each scan.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                getUrlList(Common.newUser.ID);
            }
            else
            {
                stackLayoutError.IsVisible = true;
                this.lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
            }
        }
    }
}
