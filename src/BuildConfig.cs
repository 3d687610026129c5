/// <summary>
/// Build-wide flags; IsTrial can be changed only through SetIsTrial.
/// </summary>
public static class BuildConfig
{
    public static bool DebugDrawEnabled = false;

    public static bool IsTrial { get; private set; }

    public static void SetIsTrial(bool isTrial)
    {
        IsTrial = isTrial;
    }
}
