// Stand-in for the Google Mobile Ads plugin: the game only names its namespace (`using GoogleMobileAds.Api;`),
// so this one empty type exists only to make that namespace exist in the assembly.
namespace GoogleMobileAds.Api
{
    public static class ApiNamespace
    {
    }
}
