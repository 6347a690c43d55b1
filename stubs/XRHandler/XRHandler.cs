// A stand-in for the ad SDK, not the SDK: there is no ad network here, so no rewarded video is
// available unless a test's own call says so.
public static class XRHandler
{
    private static bool rewardedVideoAvailable;

    public static bool IsRewardedVideoAvailable()
    {
        return rewardedVideoAvailable;
    }

    /// <summary>
    /// For tests: whether the ad network has a rewarded video ready.
    /// </summary>
    public static void SetRewardedVideoAvailable(bool available)
    {
        rewardedVideoAvailable = available;
    }
}
