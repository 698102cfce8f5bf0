namespace Utilities.Unity
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}

// The Easy Mobile ads helpers' namespace, which the scripts import; the game's AdManager does the work.
namespace Utilities.EasyMobile.Ads
{
}
