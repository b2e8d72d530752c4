using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
#if ANDROID
using Android.Content;
using Android.Webkit;
using Android.Widget;
#endif
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using maui_welletia.Models;
using Encoding = System.Text.Encoding;
namespace maui_welletia.Views;

public partial class Payment : ContentPage
{
    private readonly HttpClient _http = new HttpClient();
    private string _dueIds;
    private string _session;
    private string _name;
    private string _contact;
    private string _email;
    private string _address;

    string Amount = "0";

    public Payment(string dueIds, string session, string name, string contact, string email, string address)
	{
		InitializeComponent();
        _dueIds = dueIds;
        _session = session;
        _name = name;
        _contact = contact;
        _email = email;
        _address = address;
#if ANDROID
        PaymentWebView.HandlerChanged += (s, e) =>
        {
            var webView = PaymentWebView.Handler?.PlatformView as Android.Webkit.WebView;

            if (webView != null)
            {
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.LoadWithOverviewMode = true;
                webView.Settings.UseWideViewPort = true;

                webView.SetWebViewClient(new MauiUpiWebViewClient((Microsoft.Maui.Handlers.WebViewHandler)PaymentWebView.Handler));
            }
        };
#endif
        LoadData();
    }

    private async void LoadData()
    {
        try
        {
            await FetchPayableAmount(_dueIds, _session);
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
    }



    private async Task FetchPayableAmount(string dueIds, string session)
    {
        var regNo = Session.Registration ?? string.Empty;

        var payload = new PaymentAmountRequest
        {
            RegNo = regNo,
            DueIds = dueIds,
            Session = session,
            SchoolId = "1"
        };

        var json = Newtonsoft.Json.JsonConvert.SerializeObject(payload);

        var aes = new helpers.AesEncryption(
            helpers.AppSettings.AesKey,
            helpers.AppSettings.AesSalt,
            10000,
            256);

        var encryptedText = aes.Encrypt(json);

        var finalPayload = new { payload = encryptedText };

        var content = new StringContent(
    Newtonsoft.Json.JsonConvert.SerializeObject(finalPayload),
    Encoding.UTF8,
    "application/json"
);

        var response = await _http.PostAsync(
            helpers.AppSettings.ApiUrl + "WelleTiaStudents/getFeeAmontPaymentsdetails",
            content);

        var responseData = await response.Content.ReadAsStringAsync();

        responseData = responseData.Trim('"');

        var decryptedJson = aes.Decrypt(responseData);

        var summaryList = Newtonsoft.Json.JsonConvert
            .DeserializeObject<List<FinalFeeSummary>>(decryptedJson);

        var summary = summaryList?.FirstOrDefault();

        if (summary != null)
        {
            Amount = summary.FinalTotal.ToString();
        }
        InitPayment(_name, _contact, _email, _address, regNo, Amount);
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

    public class PaymentInitRequestAll
    {
        public string RegNo { get; set; }
        public string SchoolId { get; set; }
        public string DueIds { get; set; }
        public string Session { get; set; }
        public decimal PayerName { get; set; }
        public string PayerEmail { get; set; }
        public string PayerMobileNo { get; set; }
        public string PayerAddress { get; set; } // optional
        public string Amount { get; set; } // optional
    }

    public class FeePaymentRequest
    {
        public string RegNo { get; set; }
        public int SchoolId { get; set; }
        public string DueIds { get; set; }
        public string Session { get; set; }
        public string PayerName { get; set; }
        public string PayerEmail { get; set; }
        public string PayerMobileNo { get; set; }
        public string PayerAddress { get; set; }
    }
    public class PaymentInitResponse
    {
        public string ClientCode { get; set; }
        public string EncData { get; set; }
        public string GatewayUrl { get; set; }
        public string TransactionId { get; set; }
    }

    public class PaymentAmountRequest
    {
        public string RegNo { get; set; }
        public string DueIds { get; set; }
        public string Session { get; set; }
        public string SchoolId { get; set; }
    }

    public class FinalFeeSummary
    {
        public decimal FinalTotal { get; set; }

        public string CandidateName { get; set; }
        public string StudentEmail { get; set; }
        public string StuMobileNo { get; set; }
    }

    public class EncryptedResponse
    {
        public string data { get; set; }
    }
    private async void InitPayment(string name, string contact, string email, string address, string regno, string amount)
    {
        try
        {
            var payload = new FeePaymentRequest
            {
                RegNo = regno,
                SchoolId = 1,
                DueIds = _dueIds,
                Session = _session,
                PayerName = name,
                PayerEmail = email,
                PayerMobileNo = contact,
                PayerAddress = address
            };

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(payload);

            var aes = new helpers.AesEncryption(
    helpers.AppSettings.AesKey,
    helpers.AppSettings.AesSalt,
    10000,
    256);

            var encryptedText = aes.Encrypt(json);
           

            var finalPayload = new
            {
                payload = encryptedText
            };

            var content = new StringContent(
        Newtonsoft.Json.JsonConvert.SerializeObject(finalPayload),
    Encoding.UTF8,
        "application/json"
    );

            var response = await _http.PostAsync(
                helpers.AppSettings.ApiUrl + "WelleTiaStudents/IntfeePaynow",
                content
            );

            var responseData = await response.Content.ReadAsStringAsync();

            var encryptedResponse = Newtonsoft.Json.JsonConvert
                .DeserializeObject<EncryptedResponse>(responseData);

            if (encryptedResponse == null || string.IsNullOrWhiteSpace(encryptedResponse.data))
                throw new Exception("Encrypted data not received from API");

            string encryptedValue = encryptedResponse.data
    .Trim()
    .Replace(" ", "+");

            var decryptedJson = aes.Decrypt(encryptedValue);

            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<PaymentInitResponse>(decryptedJson);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "Payment init failed", "OK");
                return;
            }

            LoadPaymentGateway(result);

        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
    }

    private void LoadPaymentGateway(PaymentInitResponse result)
    {
        var gatewayUrl = System.Net.WebUtility.HtmlEncode(result.GatewayUrl);
        var encData = System.Net.WebUtility.HtmlEncode(result.EncData);
        var clientCode = System.Net.WebUtility.HtmlEncode(result.ClientCode);

        string html = $@"
<!DOCTYPE html>
<html>
<head>
    <meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=yes' />
    <style>
        html, body {{
            height: 100%;
            margin: 0;
            padding: 0;
            overflow-y: auto;
            -webkit-overflow-scrolling: touch;
        }}

        .container {{
            min-height: 300vh;
            display: flex;
            align-items: center;
            justify-content: center;
        }}
    </style>
</head>

<body onload='document.forms[0].submit()'>
    <div class='container'>
        <form method='post' action='{gatewayUrl}'>
            <input type='hidden' name='encData' value='{encData}' />
            <input type='hidden' name='clientCode' value='{clientCode}' />
        </form>
    </div>
</body>
</html>";

        PaymentWebView.Source = new HtmlWebViewSource { Html = html };

        Loader.IsRunning = false;
        Loader.IsVisible = false;
    }
    private void PaymentWebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        var url = e.Url?.ToLowerInvariant() ?? string.Empty;

        // Success redirect detection
        if (url.StartsWith("welletia://payment-success"))
        {
            e.Cancel = true;

            var stack = Navigation?.NavigationStack;

            if (stack != null && stack.Count > 0)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new FeeDashboardPage());
                });
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(new FeeDashboardPage());
            }

            return;
        }
    }
    private async void PaymentWebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
    }

#if ANDROID
    public class MauiUpiWebViewClient : Microsoft.Maui.Platform.MauiWebViewClient
    {
        public MauiUpiWebViewClient(Microsoft.Maui.Handlers.WebViewHandler handler) : base(handler)
        {
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            var url = request?.Url?.ToString() ?? "";

            if (url.StartsWith("upi://") ||
                url.StartsWith("paytmmp://") ||
                url.StartsWith("mobikwik://") ||
                url.StartsWith("credpay://") ||
                url.StartsWith("phonepe://") ||
                url.StartsWith("gpay://"))
            {
                try
                {
                    var intent = new Intent(Intent.ActionView);
                    intent.SetData(Android.Net.Uri.Parse(url));
                    intent.AddFlags(ActivityFlags.NewTask);

                    view.Context.StartActivity(intent);
                }
                catch (System.Exception)
                {
                    Toast.MakeText(view.Context, "No UPI app found", ToastLength.Short).Show();
                }

                return true;
            }

            return base.ShouldOverrideUrlLoading(view, request);
        }
    }
#endif
}
