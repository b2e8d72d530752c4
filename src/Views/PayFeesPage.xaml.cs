/*
 * Loads a student's fee installments from an encrypted API, lets the user tick installments to get
 * a payable amount, and hands the chosen ids and session to a confirmation page. Both requests
 * serialize a payload to JSON, AES-encrypt it, wrap it as a Data field and post it. The reply has
 * its surrounding quotes stripped, is decrypted, and is deserialized into model lists. LoadFeeData
 * runs from the constructor and fills _allInstallments. OnInstallmentChecked reads the IsSelected
 * flags from that list, builds comma-joined ids and calls FetchPayableAmount. DueIds and SessionD
 * carry that state to OnFeePayClicked.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using maui_welletia.helpers;
using Newtonsoft.Json;

namespace maui_welletia.Views;

public partial class PayFeesPage : ContentPage
{
    /// <summary>
    /// Built once in the constructor and used by LoadFeeData to encrypt the request and decrypt the
    /// reply; FetchPayableAmount creates its own instance with the same settings.
    /// </summary>
    private readonly AesEncryption _aes;

    /// <summary>
    /// Comma-joined ids of ticked installments, set by OnInstallmentChecked when at least one is
    /// ticked; when it is null, OnFeePayClicked falls back to the first installment's id.
    /// </summary>
    public string DueIds { get; set; }
    /// <summary>
    /// Session of the first loaded installment, passed on to ConfirmPaymentPage.
    /// </summary>
    public string SessionD { get; set; }

    // API installments
    private List<FeeInstallment> _allInstallments = new();

    // Reusable HttpClient
    private readonly HttpClient _http = new HttpClient();

    public PayFeesPage()
    {
        InitializeComponent();
        _aes = new AesEncryption(AppSettings.AesKey, AppSettings.AesSalt, 10000, 256);
        // The call is not awaited, so the constructor returns before the data arrive; the loader
        // overlay covers the page until LoadFeeData finishes.
        LoadFeeData();
    }

    private async void LoadFeeData()
    {
        ShowLoader(true);

        // A missing registration is sent as an empty string rather than null.
        var registration = Models.Session.Registration ?? string.Empty;

        try
        {
            using var http = new HttpClient();

            var payload = JsonConvert.SerializeObject(new { Registration = registration });
            var encryptedPayload = _aes.Encrypt(payload);

            // The body posted is {"Data": ciphertext}, where the ciphertext holds {"Registration":
            // ...}.
            var wrappedJson = JsonConvert.SerializeObject(new { Data = encryptedPayload });
            var content = new StringContent(wrappedJson, Encoding.UTF8, "application/json");

            var response = await http.PostAsync(
                AppSettings.ApiUrl + "WelleTiaStudents/getFeeSummary",
                content
            );

            var encryptedResponse = await response.Content.ReadAsStringAsync();
            encryptedResponse = encryptedResponse.Trim('"'); // backend returns JSON string

            var json = _aes.Decrypt(encryptedResponse);

            // Sorting puts the lowest DisplayOrder first, so with orders 3, 1, 2 the installment
            // with order 1 becomes firstInstallment; a null deserialization result throws here and
            // is reported by the catch below.
            var data = JsonConvert.DeserializeObject<List<FeeInstallment>>(json)
                       .OrderBy(x => x.DisplayOrder)
                       .ToList();

            // Both fields hold the same list, so IsSelected values set through the checkbox
            // bindings are what OnInstallmentChecked filters on.
            installmentList.ItemsSource = data;
            _allInstallments = data;

            var firstInstallment = data.FirstOrDefault();

            if (firstInstallment != null)
            {
                session.Text = firstInstallment.Session;
                SessionD = firstInstallment.Session;
            }

            // First installment due amount check
            btnPayNow.IsEnabled = firstInstallment != null && firstInstallment.FeeDue > 0;

            // Only a first installment with FeeDue above zero gets the enabled colors; FeeDue 0 or
            // an empty list gives the theme-dependent grey.
            if (firstInstallment != null && firstInstallment.FeeDue > 0)
            {
                // Enabled color: Vibrant Blue
                btnPayNow.BackgroundColor = Color.FromArgb("#3B82F6");
                btnPayNow.TextColor = Colors.White;
            }
            else
            {
                // Disabled colors
                bool isDarkMode = Application.Current?.RequestedTheme == AppTheme.Dark;
                btnPayNow.BackgroundColor = isDarkMode ? Color.FromArgb("#334155") : Color.FromArgb("#E0E0E0");
                btnPayNow.TextColor = isDarkMode ? Color.FromArgb("#64748B") : Color.FromArgb("#9E9E9E");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
            ShowLoader(false);
        }

        ShowLoader(false);
    }
    // Checkbox logic + Fetch Payable Amount
    private async void OnInstallmentChecked(object sender, CheckedChangedEventArgs e)
    {
        ShowLoader(true);

        // The checkbox's BindingContext is the FeeInstallment row it belongs to.
        if (((CheckBox)sender).BindingContext is FeeInstallment item)
        {
            // Update local data
            item.IsSelected = e.Value;

            // Get selected IDs (e.g., "557,560,561")
            var dueIds = string.Join(
                ",",
                _allInstallments.Where(x => x.IsSelected).Select(x => x.Id)
            );

            // With nothing ticked, no request is made: the amount shows ₹ 0 and Pay is disabled
            // and greyed.
            if (string.IsNullOrEmpty(dueIds))
            {
                lblDueFee.Text = "₹ 0";
                btnPayNow.IsEnabled = false;

                bool isDarkMode = Application.Current?.RequestedTheme == AppTheme.Dark;
                btnPayNow.BackgroundColor = isDarkMode ? Color.FromArgb("#334155") : Color.FromArgb("#E0E0E0");
                btnPayNow.TextColor = isDarkMode ? Color.FromArgb("#64748B") : Color.FromArgb("#9E9E9E");
                ShowLoader(false);
                return;
            }

            DueIds = dueIds;
            ShowLoader(false);
            try
            {
                // Any failure in the request or decryption is shown as an alert.
                await FetchPayableAmount(dueIds);
            }
            catch (Exception ex)
            {
                ShowLoader(false);
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
    private async Task FetchPayableAmount(string dueIds)
    {
        ShowLoader(true);

        var registration = Models.Session.Registration ?? string.Empty;

        // Session is read from the label that LoadFeeData filled from the first installment.
        var payload = JsonConvert.SerializeObject(new PaymentAmountRequest
        {
            RegNo = registration,
            DueIds = dueIds,
            Session = session.Text,
            SchoolId = "1"
        });
        var aes = new AesEncryption(
                AppSettings.AesKey,
                AppSettings.AesSalt,
                10000,
                256);
        var encryptedPayload = aes.Encrypt(payload);
        var wrappedJson = JsonConvert.SerializeObject(new { Data = encryptedPayload });
        var content = new StringContent(
                wrappedJson, Encoding.UTF8, "application/json");

        var response = await _http.PostAsync(
                AppSettings.ApiUrl + "WelleTiaStudents/getFeeAmontPaymentsdetails",
                 content);

        var encryptedResponse =
                await response.Content.ReadAsStringAsync();

        encryptedResponse = encryptedResponse.Trim('"');

        var json = aes.Decrypt(encryptedResponse);
        // Only the first summary is used; a null list becomes null through ?. and leaves the label
        // and button as they were.
        var dues = JsonConvert.DeserializeObject
                <List<FinalFeeSummary>>(json)?
                .FirstOrDefault();

        if (dues != null)
        {
            // Example: FinalTotal 5000 and Discount 250 show "₹ 4750"; the "0.##" format drops
            // trailing zeros, so 4750.50 shows as "4750.5". The button depends on FinalTotal, not
            // on this difference.
            decimal amt = dues.FinalTotal - dues.Discount;
            lblDueFee.Text = "₹ " + amt.ToString("0.##");
            btnPayNow.IsEnabled = dues.FinalTotal > 0;

            btnPayNow.BackgroundColor = Color.FromArgb("#3B82F6");
            btnPayNow.TextColor = Colors.White;
            ShowLoader(false);
        }
        ShowLoader(false);
    }

    private void OnFeePayClicked(object sender, EventArgs e)
    {
        // After the sort in LoadFeeData, the fallback is the installment with the lowest
        // DisplayOrder, or null when the list is empty.
        var dueIds = DueIds ?? _allInstallments.FirstOrDefault()?.Id;
        Navigation.PushAsync(new ConfirmPaymentPage(dueIds, SessionD));
    }

    private void ShowLoader(bool show)
    {
        // The overlay appears and the main content is disabled, which blocks input while a request
        // runs.
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show;
    }

    // FeeInstallment model
    public class FeeInstallment
    {
        /// <summary>
        /// One row of the getFeeSummary reply, filled by matching JSON property names.
        /// </summary>
        public string MTH { get; set; }
        public string Id { get; set; }
        public int DisplayOrder { get; set; }

        public decimal MonthBalance { get; set; }
        public decimal OverallBalance { get; set; }
        public decimal OverAllPaid { get; set; }
        public decimal SessionTotalFee { get; set; }

        public decimal FeeDue { get; set; }
        public string Session { get; set; }

        public DateTime LastDate { get; set; }
        public string Color { get; set; }

        public decimal Fine { get; set; }
        public decimal Discount { get; set; }
        public decimal Fee { get; set; }

        public bool IsSelected { get; set; } // Manages the checkbox state

        /// <summary>
        /// Only the exact string "Red" maps to red; any other value, including null, maps to green.
        /// </summary>
        public Color StatusColor => Color == "Red" ? Colors.Red : Colors.Green;

        /// <summary>
        /// Example: Fee 1000, Fine 50 and Discount 100 give 950, which FeeDisplay shows as "Fee: ₹
        /// 950", grouped and without decimals.
        /// </summary>
        public decimal PayableFee => (Fee + Fine - Discount);

        public string FeeDisplay => $"Fee: ₹ {PayableFee:N0}";
    }
    // Request payload of getFeeAmontPaymentsdetails
    public class PaymentAmountRequest
    {
        /// <summary>
        /// Serialized to JSON and encrypted by FetchPayableAmount before posting.
        /// </summary>
        public string RegNo { get; set; }
        public string DueIds { get; set; }
        public string Session { get; set; }
        public string SchoolId { get; set; }
    }

    // Response from getFeeAmontPaymentsdetails
    public class FinalFeeSummary
    {
        public decimal TotalDue { get; set; }
        /// <summary>
        /// FetchPayableAmount displays FinalTotal minus Discount and enables Pay when FinalTotal is
        /// above zero.
        /// </summary>
        public decimal FinalTotal { get; set; }
        public decimal Discount { get; set; }
    }
}
