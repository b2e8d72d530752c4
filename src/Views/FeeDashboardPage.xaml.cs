/*
 * Loads a student's fee summary from a web API and shows it, with buttons that open the pay-fees
 * and fee-receipt pages. The constructor builds an AES helper and starts the load at once. The
 * load encrypts the session's registration number into the request body, decrypts the reply, and
 * binds its first record to labels. While the request runs, a loader overlay covers the page and
 * the main content is disabled.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using maui_welletia.helpers;
using maui_welletia.Models;
using Newtonsoft.Json;

namespace maui_welletia.Views;

public partial class FeeDashboardPage : ContentPage
{
    private readonly AesEncryption _aes;

    public FeeDashboardPage()
    {
        InitializeComponent();

        _aes = new AesEncryption(
            AppSettings.AesKey,
            AppSettings.AesSalt,
            10000,
            256);

        // async void call: the constructor returns before any data arrives, and errors are handled
        // inside LoadFeeSummary.
        LoadFeeSummary();
    }

    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show;
    }

    private async void LoadFeeSummary()
    {
        // A missing registration is sent as an empty StudentNo rather than skipping the request.
        string studentNo = Session.Registration ?? string.Empty;
        try
        {
            ShowLoader(true);
            using (HttpClient client = new HttpClient())
            {
                string postJsonString =
                    JsonConvert.SerializeObject(new { StudentNo = studentNo });

                // The body is {"data": ciphertext}, where the ciphertext is the serialized
                // StudentNo object.
                var raw = new StringContent(
                    JsonConvert.SerializeObject(new
                    {
                        data = _aes.Encrypt(postJsonString)
                    }),
                    Encoding.UTF8,
                    "application/json");

                var apiResponse = await client.PostAsync(
                    AppSettings.ApiUrl + "WelleTiaStudents/getFeeSummary",
                    raw);

                string jsonContent =
                    await apiResponse.Content.ReadAsStringAsync();

                // The reply arrives as a quoted JSON string, so the outer quotes are removed
                // before decrypting the bare ciphertext.
                jsonContent = jsonContent.Trim('"');

                var decrypted = _aes.Decrypt(jsonContent);

                var feeData =
                    JsonConvert.DeserializeObject<List<FeeSummaryModel>>(decrypted);

                // A null or empty list leaves the labels unchanged and only hides the loader.
                if (feeData == null || feeData.Count == 0)
                {
                    ShowLoader(false);
                    return;
                }

                // Only the first record is shown.
                var data = feeData[0];

                // N0 rounds to whole units with group separators, e.g. 12345.6 shows as "12,346"
                // in en-US.
                lblTotalFee.Text =
                    $"₹ {data.SessionTotalFee:N0}";

                lblTotalDue.Text =
                    $"₹ {data.OverallBalance:N0}";

                lblPaidFee.Text =
                    $"{data.OverAllPaid:N0}";

                // Late and advance fees are fixed text, not read from the response.
                lblLateFee.Text =
                    "₹ 0";

                lblAdvanceFee.Text =
                    "₹ 0";
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
            ShowLoader(false);
        }

        // Runs after both success and a caught error; the early return above hides the loader
        // itself.
        ShowLoader(false);
    }

    // ==========================================================
    // PAY FEE BUTTON
    // ==========================================================
    private void OnFeePayClicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new PayFeesPage());
    }

    // ==========================================================
    // RECEIPT BUTTON
    // ==========================================================
    private void OnFeeReceiptClicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new StudentFee());
    }

    // ==========================================================
    // MODEL
    // ==========================================================
    public class FeeSummaryModel
    {
        /// <summary>
        /// Newtonsoft maps these properties to keys in the decrypted JSON by name, ignoring case.
        /// </summary>
        public decimal SessionTotalFee { get; set; }
        public decimal FeeDue { get; set; }
        public decimal OverAllPaid { get; set; }
        public decimal MonthBalance { get; set; }
        public decimal OverallBalance { get; set; }
    }
}
