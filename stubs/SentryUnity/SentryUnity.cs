// Stand-in for Sentry's Unity SDK (Sentry.Unity): Init hands on to the served Sentry package. With
// no DSN set the SDK starts disabled, so nothing is sent.
namespace Sentry.Unity
{
    public static class SentryUnity
    {
        public static void Init(SentryUnityOptions options)
        {
            options.Dsn ??= SentryConstants.DisableSdkDsnValue;
            SentrySdk.Init(options);
        }
    }
}
