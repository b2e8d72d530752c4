/*
 * Shows a payment confirmation form that requests the payable fee for the given dues and session,
 * fills in the name, email, mobile and amount, and enables the proceed button only when those
 * values pass checks. The fee request serializes the registration number, due ids, session and
 * school id to JSON, AES-encrypts it, wraps it in a "data" property and posts it; the reply is
 * unquoted, decrypted and read as a list of summaries. OnValidateForm runs on text changes and
 * sets the error labels and button state, which OnProceedPayment then checks before opening the
 * Payment page.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using maui_welletia.helpers;
using maui_welletia.Models;
using Microsoft.Maui.Graphics;

namespace maui_welletia.Views;

public partial class ConfirmPaymentPage : ContentPage
{
    public class FinalFeeSummary
    {
        public decimal FinalTotal { get; set; }
        public string CandidateName { get; set; }
        public string StudentEmail { get; set; }
        public string StuMobileNo { get; set; }
        public decimal Discount { get; set; }
    }

    private string _dueIds;
    private string _session;
    private readonly HttpClient _http = new HttpClient();

    public ConfirmPaymentPage(string dueIds, string session)
    {
        InitializeComponent();

        _dueIds = dueIds;
        _session = session;

        // LoadData is async void, so the constructor returns at once and the fields are filled in
        // later when the request completes.
        LoadData();
    }

    private async void LoadData()
    {
        // Fetch fee; fetching will pre-fill the form
        try
        {
            await FetchPayableAmount(_dueIds, _session);
        }
        catch (Exception ex)
        {
            // Hides the loader here because an exception skips the ShowLoader(false) calls inside
            // FetchPayableAmount.
            ShowLoader(false);
            await DisplayAlert("Error", ex.Message, "OK");
        }
    }


    public class PaymentAmountRequest
    {
        public string RegNo { get; set; }   // matches C# RegNo / SQL RegNo
        public string DueIds { get; set; }
        public string Session { get; set; }
        public string SchoolId { get; set; }
    }

    private async Task FetchPayableAmount(string dueIds, string session)
    {
        ShowLoader(true);

        // A missing registration is sent as an empty string rather than null.
        string regNo = Session.Registration ?? string.Empty;

        var request = new PaymentAmountRequest
        {
            RegNo = regNo,       // same name as C#
            DueIds = dueIds,
            Session = session,
            SchoolId = "1"       // fixed
        };

        string rawJson = JsonConvert.SerializeObject(request);
        // The same instance encrypts the request and decrypts the reply, so both directions use
        // the same key, salt and settings.
        var aes = new AesEncryption(AppSettings.AesKey, AppSettings.AesSalt, 10000, 256);

        string encryptedPayload = aes.Encrypt(rawJson);

        var wrapper = new { data = encryptedPayload };

        string finalJson = JsonConvert.SerializeObject(wrapper);

        var content = new StringContent(finalJson, Encoding.UTF8, "application/json");

        var response = await _http.PostAsync(
            AppSettings.ApiUrl + "Students/getFeeAmontPaymentsdetails",
            content
        );

        var responseString = await response.Content.ReadAsStringAsync();

        // The reply body is a quoted JSON string, so the quote characters at either end are
        // removed before decrypting.
        responseString = responseString.Trim('"');

        var decryptedJson = aes.Decrypt(responseString);

        var summaryList = JsonConvert.DeserializeObject<List<FinalFeeSummary>>(decryptedJson);
        // Only the first summary is used; a null or empty list leaves the form fields unchanged.
        var summary = summaryList?.FirstOrDefault();

        if (summary != null)
        {
            // For example, FinalTotal 1500.50 and Discount 200 give 1300.50, shown as "₹ 1300.5"
            // because "0.##" drops trailing zeros.
            decimal finalAmount = summary.FinalTotal - summary.Discount;

            txtTotalFee.Text = "₹ " + finalAmount.ToString("0.##");

            txtCandidateName.Text = summary.CandidateName;
            txtEmail.Text = summary.StudentEmail;
            txtContact.Text = summary.StuMobileNo;
            ShowLoader(false);
        }
        // Runs on both paths, so the loader is also hidden when no summary came back.
        ShowLoader(false);
    }

    // Basic Email Validation
    private bool IsValidEmail(string email)
    {
        if (string.IsNullOrWhiteSpace(email)) return false;
        string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
        return Regex.IsMatch(email, pattern, RegexOptions.IgnoreCase);
    }

    // Basic Mobile Validation (Assuming 10 digits)
    private bool IsValidMobile(string mobile)
    {
        // Exactly ten digit characters: "9876543210" passes, "+919876543210" fails.
        if (!string.IsNullOrWhiteSpace(mobile) && mobile.Length == 10 && mobile.All(char.IsDigit))
            return true;
        return false;
    }


    private void OnValidateForm(object sender, TextChangedEventArgs e)
    {
        bool isFormValid = true;

        // 1. Name
        lblNameError.IsVisible = string.IsNullOrWhiteSpace(txtCandidateName.Text);
        if (lblNameError.IsVisible) isFormValid = false;

        // 2. Email
        lblEmailError.IsVisible = !IsValidEmail(txtEmail.Text);
        if (lblEmailError.IsVisible) isFormValid = false;

        // 3. Mobile
        lblContactError.IsVisible = !IsValidMobile(txtContact.Text);
        if (lblContactError.IsVisible) isFormValid = false;

        // 4. Fee (must be > 0)
        decimal.TryParse(txtTotalFee.Text?.Replace("₹", "").Replace(",", ""), out var fee);
        if (fee <= 0) isFormValid = false;

        // 5. Enable Button & Update Color
        btnProceedPay.IsEnabled = isFormValid;

        if (isFormValid)
        {
            btnProceedPay.BackgroundColor = Color.FromArgb("#3B82F6"); // Enabled Blue
            btnProceedPay.TextColor = Colors.White;
        }
        else
        {
            // Reset to Disabled color based on theme
            var isDark = Application.Current?.RequestedTheme == AppTheme.Dark;
            // The disabled colours follow the app's current light or dark theme.
            btnProceedPay.BackgroundColor = isDark ? Color.FromArgb("#334155") : Color.FromArgb("#E0E0E0");
            btnProceedPay.TextColor = isDark ? Color.FromArgb("#64748B") : Color.FromArgb("#9E9E9E");
        }
    }


    // Show/Hide loader and prevent form input
    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        // Disabling the main content blocks edits while a request is running.
        MainContent.IsEnabled = !show; // Prevents typing/taps on form fields
    }

    private async void OnProceedPayment(object sender, EventArgs e)
    {
        // Use the existing button's Enabled state as a final safety check

        if (!btnProceedPay.IsEnabled)
        {
            // This reads the button state last set by OnValidateForm.
            await DisplayAlert("Required", "Please fill all required fields correctly", "OK");
            return;
        }

        // --- Proceed ---
        var paymentPage = new Payment(_dueIds, _session, txtCandidateName.Text, txtContact.Text, txtEmail.Text, "NA"); // Send verified data

        // Passes the due ids, the session and the current field text on to the Payment page.
        await Navigation.PushAsync(paymentPage);
    }
}
