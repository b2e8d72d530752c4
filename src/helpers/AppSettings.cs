namespace maui_welletia.helpers
{
    // The one place that says where the school's web API is and how the fee pages encrypt for it.
    internal static class AppSettings
    {
        public static string ApiUrl =>
            Environment.GetEnvironmentVariable("SCHOOL_API_URL") ?? "https://portal.example/api/";

        public const string AesKey = "YOUR_AES_KEY";
        public const string AesSalt = "YOUR_AES_SALT";
    }
}
