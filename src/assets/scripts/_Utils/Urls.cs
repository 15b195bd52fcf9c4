/// <summary>
/// Holds constant web addresses for the application's site and its social page.
/// </summary>
public static class Urls
{
    public const string ApplicationGlobalHTTPUrl = "http://www.gamestudio.example";

    public const string IxlariaFbUrl = "https://www.facebook.com/gamestudiopage";
}
