/*
 * Drives the fee screens end to end through AppTest's helpers. Each test opens a page as student
 * S1001 against its own portal, taps and types like a user, then reads private controls by field
 * name to check totals, receipts, installment choice, the confirmation form and the gateway form.
 * Dashboard is the shared route in: HomePage, the Fees tap, then a wait for the overlay to clear.
 * Some tests restart the portal with edited data or stop it to check recovery. The last test
 * checks AesEncryption against text built by EncryptSentAt.
 */
using System.Security.Cryptography;
using System.Text;
using maui_welletia.helpers;
using maui_welletia.Views;
using UIMock;

public class FeeTests : AppTest
{
    /// <summary>
    /// Waiting for Loaded matters because the overlay disables the page's content, so taps made
    /// before it clears would not reach the buttons.
    /// </summary>
    async Task<FeeDashboardPage> Dashboard()
    {
        await Open("S1001", () => new HomePage());
        await Tap("Fees");
        var page = await UntilShown<FeeDashboardPage>();
        await Loaded(page);
        return page;
    }

    [Fact]
    public async Task Fee_dashboard_shows_totals_from_the_installments()
    {
        var page = await Dashboard();

        // The first label is polled rather than asserted at once, so the check still passes if the
        // total is filled after Loaded returns. The due and paid labels are then read only once.
        await Until(() => Named<Label>(page, "lblTotalFee").Text == "₹ 25,200");
        Assert.Equal("₹ 12,800", Named<Label>(page, "lblTotalDue").Text);
        Assert.Equal("12,300", Named<Label>(page, "lblPaidFee").Text);
    }

    [Fact]
    public async Task Fee_receipts_list_payments_with_the_monthly_fees()
    {
        await Dashboard();
        await Tap("Fee Receipt");
        var page = await UntilShown<StudentFee>();

        await Until(() => Named<CollectionView>(page, "feelist").ItemsSource != null);
        // The receipts must appear in this order, so the row order given by the portal data is
        // part of what is tested.
        Assert.Equal(new[] { "R-1041", "R-1187" }, Rows<maui_welletia.Models.feesDetails>(Named<CollectionView>(page, "feelist")).Select(r => r.ReceiptNo));
        Assert.Equal("1500", Named<Label>(page, "mthfee").Text);
        Assert.Equal("600", Named<Label>(page, "tfee").Text);
    }

    [Fact]
    public async Task Paying_fees_goes_from_installments_to_the_gateway_and_back()
    {
        await Dashboard();
        await Tap("Pay Fees");
        var pay = await UntilShown<PayFeesPage>();
        var list = Named<CollectionView>(pay, "installmentList");
        await Until(() => list.ItemsSource != null);
        await Loaded(pay);
        // The four installments come from the portal data. The first two are paid (balance 0),
        // which is why Pay Now starts disabled here. Compare the test that zeroes the paid
        // amounts, where Pay Now is enabled at once.
        var installments = Rows<PayFeesPage.FeeInstallment>(list);
        Assert.Equal(new[] { "Apr-Jun", "Jul-Sep", "Oct-Dec", "Jan-Mar" }, installments.Select(i => i.MTH));
        Assert.Equal(new[] { "Green", "Green", "Red" }, installments.Take(3).Select(i => i.Color));
        Assert.Equal(new[] { 0m, 0m, 6500m, 6300m }, installments.Select(i => i.MonthBalance));
        Assert.Equal("2026-27", Named<Label>(pay, "session").Text);
        var payNow = Named<Button>(pay, "btnPayNow");
        Assert.False(payNow.IsEnabled);

        // Tapping a row toggles it. Oct-Dec alone gives ₹ 6500, and a second tap clears it back to
        // ₹ 0. Choosing Jan-Mar and then Oct-Dec adds 6300 + 6500 = 12800, which matches the
        // dashboard's total due.
        await Tap("Oct-Dec");
        await Until(() => Named<Label>(pay, "lblDueFee").Text == "₹ 6500");
        await Loaded(pay);
        Assert.True(payNow.IsEnabled);
        await Tap("Oct-Dec");
        Assert.Equal("₹ 0", Named<Label>(pay, "lblDueFee").Text);
        Assert.False(payNow.IsEnabled);
        await Tap("Jan-Mar");
        await Tap("Oct-Dec");
        await Until(() => Named<Label>(pay, "lblDueFee").Text == "₹ 12800");
        await Loaded(pay);

        await Tap("Pay Now");
        var confirm = await UntilShown<ConfirmPaymentPage>();
        await Until(() => Named<Button>(confirm, "btnProceedPay").IsEnabled);
        await Loaded(confirm);
        Assert.Equal("₹ 12800", Named<Entry>(confirm, "txtTotalFee").Text);
        Assert.Equal("Aarav Sharma", Named<Entry>(confirm, "txtCandidateName").Text);
        Assert.Equal("aarav@example.com", Named<Entry>(confirm, "txtEmail").Text);
        Assert.Equal("9876543210", Named<Entry>(confirm, "txtContact").Text);

        // The payment page must build an HTML form that posts to the portal's /gateway with the
        // school's client code. The test reads the web view's Html rather than loading it.
        await Tap("Proceed to Payment");
        var payment = await UntilShown<Payment>();
        var web = Named<WebView>(payment, "PaymentWebView");
        await Until(() => web.Source is HtmlWebViewSource);
        var form = ((HtmlWebViewSource)web.Source).Html;
        Assert.Contains($"action='{Portal.Urls.First()}/gateway'", form);
        Assert.Contains("name='clientCode' value='SCHOOL01'", form);
        // Posting a dummy encData straight to the gateway returns the not-completed page. This
        // shows the portal answers without any real payment.
        var gateway = await new HttpClient().PostAsync(Portal.Urls.First() + "/gateway", new FormUrlEncodedContent(new Dictionary<string, string> { ["encData"] = "x" }));
        Assert.Contains("Payment not completed", await gateway.Content.ReadAsStringAsync());

        // The gateway saying paid: it sends the web view to the success address.
        await Phone.OnMain(() => ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "welletia://payment-success?txn=TXN1001")));
        await UntilShown<FeeDashboardPage>();
    }

    [Fact]
    public async Task Pay_right_after_loading_pays_the_first_installment_when_it_is_due()
    {
        // Replace acts on every match in data.json, so each installment recorded as paid 6000
        // becomes unpaid. The first one is then due, and paying right after loading charges ₹
        // 6000.
        await StartPortal("\"Paid\": 6000", "\"Paid\": 0");
        var pay = await Open("S1001", () => new PayFeesPage());
        await Shown<PayFeesPage.FeeInstallment>(pay, "installmentList");
        await Loaded(pay);
        Assert.True(Named<Button>(pay, "btnPayNow").IsEnabled);

        await Tap("Pay Now");
        var confirm = await UntilShown<ConfirmPaymentPage>();
        await Until(() => Named<Button>(confirm, "btnProceedPay").IsEnabled);
        Assert.Equal("₹ 6000", Named<Entry>(confirm, "txtTotalFee").Text);
    }

    [Fact]
    public async Task Fee_pages_recover_when_the_school_cannot_be_reached()
    {
        var pay = await Open("S1001", () => new PayFeesPage());
        await Shown<PayFeesPage.FeeInstallment>(pay, "installmentList");
        await Loaded(pay);
        // With the portal stopped, constructing Payment and ConfirmPaymentPage and tapping an
        // installment must still clear each overlay. DisposeAsync also fails the test if any
        // "crash:" line was written to the console.
        await Portal.StopAsync();

        await Phone.OnMain(() => new Payment("559", "2026-27", "Aarav Sharma", "9876543210", "aarav@example.com", "NA"));
        await Tap("Oct-Dec");
        await Loaded(pay);
        var confirm = await Phone.OnMain(() => new ConfirmPaymentPage("559", "2026-27"));
        await Loaded(confirm);
    }

    [Theory]
    [InlineData("Candidate Name *", " ", "lblNameError")]
    [InlineData("Email *", "aarav.example.com", "lblEmailError")]
    [InlineData("Contact No *", "98765", "lblContactError")]
    [InlineData("Contact No *", "98765abcde", "lblContactError")]
    public async Task Confirm_payment_checks(string field, string text, string error)
    {
        // Each row puts one bad value into one field: a blank name, an email without @, a
        // five-digit number, or digits mixed with letters. Only that field's error label may show,
        // and Proceed must turn disabled.
        var confirm = await Open("S1001", () => new ConfirmPaymentPage("559", "2026-27"));
        var proceed = Named<Button>(confirm, "btnProceedPay");
        await Until(() => proceed.IsEnabled);
        await Loaded(confirm);

        await Type(field, text);

        Assert.True(Named<Label>(confirm, error).IsVisible);
        Assert.False(proceed.IsEnabled);
        Assert.Single(new[] { "lblNameError", "lblEmailError", "lblContactError" }, name => Named<Label>(confirm, name).IsVisible);
    }

    [Fact]
    public async Task Test_payment_page_starts_a_payment_and_success_opens_sign_in()
    {
        // NewPage1 builds the same gateway form, but its success address leads to LoginPage rather
        // than back to the fee dashboard.
        var page = await Open("S1001", () => new NewPage1());
        var web = Named<WebView>(page, "PaymentWebView");
        await Until(() => web.Source is HtmlWebViewSource);
        Assert.Contains($"action='{Portal.Urls.First()}/gateway'", ((HtmlWebViewSource)web.Source).Html);

        await Phone.OnMain(() => ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "welletia://payment-success")));
        await UntilShown<LoginPage>();
    }

    // The fee pages' AES text as the protocol writes it, with the time it says it was sent.
    static string EncryptSentAt(DateTime sent, string text, string key = AppSettings.AesKey)
    {
        // The key and IV come from one PBKDF2 stream: the first 32 bytes are the key and the next
        // 16 the IV, so the order of the GetBytes calls matters. The plain text is an ISO 8601
        // time, a pipe, then the payload.
        using var derive = new Rfc2898DeriveBytes(key, Encoding.UTF8.GetBytes(AppSettings.AesSalt), 10000, HashAlgorithmName.SHA1);
        using var aes = Aes.Create();
        aes.Key = derive.GetBytes(32);
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(sent.ToString("o") + "|" + text), derive.GetBytes(16)));
    }

    [Fact]
    public void Aes_text_is_refused_when_old_or_under_another_key()
    {
        var aes = new AesEncryption(AppSettings.AesKey, AppSettings.AesSalt);

        // Text sent four minutes ago decrypts, while six minutes ago throws "Token expired", so
        // the age limit lies between the two. A different key fails earlier, during decryption, so
        // any CryptographicException subtype is accepted.
        Assert.Equal("{\"StudentNo\":\"S1001\"}", aes.Decrypt(EncryptSentAt(DateTime.UtcNow.AddMinutes(-4), "{\"StudentNo\":\"S1001\"}")));
        var expired = Assert.Throws<System.Security.SecurityException>(() => aes.Decrypt(EncryptSentAt(DateTime.UtcNow.AddMinutes(-6), "{}")));
        Assert.Equal("Token expired", expired.Message);
        Assert.ThrowsAny<CryptographicException>(() => aes.Decrypt(EncryptSentAt(DateTime.UtcNow, "{}", "another key")));
    }
}
