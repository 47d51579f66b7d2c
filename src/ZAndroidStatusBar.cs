/// <summary>
/// Android status bar settings (ZAppStatusBar sets them from the scene). Only the state is kept:
/// the device stand-in has no status bar to change.
/// </summary>
public static class ZAndroidStatusBar
{
    public enum States
    {
        Unknown,
        Visible,
        VisibleOverContent,
        TranslucentOverContent,
        Hidden,
    }

    /// <summary>
    /// True hides the status and notification icons.
    /// </summary>
    public static bool dimmed = false;

    public static States statusBarState = States.Visible;
}
