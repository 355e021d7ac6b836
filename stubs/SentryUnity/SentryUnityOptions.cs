// Stand-in for Sentry's Unity SDK (Sentry.Unity): its options are the served Sentry package's options.
namespace Sentry.Unity
{
    public class SentryUnityOptions : SentryOptions
    {
    }
}
