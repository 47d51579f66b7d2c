/*
 * Lazily created singleton holder with a static shortcut to the game config table.
 */
using UnityEngine;

public class ZTableUtil
{
    private static ZTableUtil _instance = null;
    //单例获取辅助类
    public static ZTableUtil Instance{
        get
        {
            if(_instance == null)
            {
                _instance = new ZTableUtil();
            }
            return _instance;
        }
    }

    public static ZTableGameConfig.Entry GameConfig()
    {
        // Always returns the game config entry with ID 1.
        return ZTableManager.Instance.GetGameConfigByID(1);
    }

}
