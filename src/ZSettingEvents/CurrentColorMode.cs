/*
 * Settings event carrying an integer color mode; Create(int) gets an instance from the base Create
 * and sets mode on it.
 */
namespace ZSettingEvents
{
    //-------------------Setting-------------------
    public class CurrentColorMode : ZGameEventBase<CurrentColorMode>
    {
        public int mode;

        public static CurrentColorMode Create(int mode)
        {
            CurrentColorMode evt = CurrentColorMode.Create();
            evt.mode = mode;
            return evt;
        }
    }
}
