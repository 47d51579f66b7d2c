/// <summary>
/// Shows or hides the device status bar; the paint view hides it, the home screens show it.
/// </summary>
public static class StatusBarManager
{
    public static void Show(bool show)
    {
        ZAndroidStatusBar.statusBarState = show ? ZAndroidStatusBar.States.Visible : ZAndroidStatusBar.States.Hidden;
    }
}
