/*
 * Asks the backend to start a payment and then hands the user's browser session to the payment
 * gateway. The constructor starts the request. The JSON reply's gateway URL, encrypted data and
 * client code are placed in a self-submitting HTML form. That form is loaded into the web view,
 * which posts it to the gateway. The Navigating handler watches the web view for a success URL,
 * stops it from loading, and moves the app to the login page. Request or parse failures show an
 * alert instead.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;

namespace maui_welletia.Views
{
    public partial class NewPage1 : ContentPage
    {
        private readonly HttpClient _httpClient = new();

        public NewPage1()
        {
            InitializeComponent();
            // InitPayment is async void, so the constructor returns before the HTTP call finishes,
            // and its exceptions are caught inside it rather than reaching the caller.
            InitPayment();
        }

        private async void InitPayment()
        {
            try
            {
                var req = new PaymentInitRequest
                {
                    StudentName = "Test User",
                    Email = "test@email.in",
                    Mobile = "9999999999",
                    Address = "Patna",
                    Amount = 10
                };

                // The path is joined by plain string concatenation, so ApiUrl must already end
                // with a slash; OrderId is never set and goes out as null.
                var res = await _httpClient.PostAsJsonAsync(
                       helpers.AppSettings.ApiUrl + "WelleTiaStudents/InitPayment", 
                    req);

                // Any non-2xx status stops here without reading the body, and the loader is left
                // running.
                if (!res.IsSuccessStatusCode)
                {
                    await DisplayAlert("Error", "Payment init failed", "OK");
                    return;
                }

                var result = await res.Content.ReadFromJsonAsync<PaymentInitResponse>();
                LoadPaymentGateway(result!);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private void LoadPaymentGateway(PaymentInitResponse result)
        {
            // Each value is HTML-encoded so a quote in the response cannot end the attribute
            // early, and the body onload submits the first form as soon as the page loads.
            var html = $@"
        <html>
        <body onload='document.forms[0].submit()'>
        <form method='post' action='{WebUtility.HtmlEncode(result.GatewayUrl)}'>
        <input type='hidden' name='encData' value='{WebUtility.HtmlEncode(result.EncData)}' />
        <input type='hidden' name='clientCode' value='{WebUtility.HtmlEncode(result.ClientCode)}' />
        </form>
        </body>
        </html>";

            PaymentWebView.Source = new HtmlWebViewSource
            {
                Html = html
            };

            // The loader is hidden only after the gateway HTML has been assigned, not on any error
            // path.
            Loader.IsRunning = false;
            Loader.IsVisible = false;
        }
        private void PaymentWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Lowercasing makes the prefix check case-insensitive, and a null Url becomes empty,
            // which matches nothing.
            var url = e.Url?.ToLowerInvariant() ?? string.Empty;

            if (url.StartsWith("welletia://payment-success"))
            {
                // Cancelling keeps the web view from trying to load the custom-scheme URL itself.
                e.Cancel = true;

                // If a navigation stack exists, the login page is pushed on the UI thread;
                // otherwise it replaces the app's root page.
                if (Navigation != null && Navigation.NavigationStack.Count > 0)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new UIMock.LoginPage());
                    });
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new UIMock.LoginPage());
                }
            }
        }
        private async void PaymentWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }
        public class PaymentInitRequest
        {
            public string StudentName { get; set; }
            public string Email { get; set; }
            public string Mobile { get; set; }
            public string Address { get; set; }
            public decimal Amount { get; set; }
            public string OrderId { get; set; }
        }

        public class PaymentInitResponse
        {
            public string ClientCode { get; set; }
            public string EncData { get; set; }
            public string GatewayUrl { get; set; }
            public string TransactionId { get; set; }
        }
    }
}
