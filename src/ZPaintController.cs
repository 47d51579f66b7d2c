/// <summary>
/// Tracks which painting tool is active: a palette brush identified by a short, or a booster
/// identified by a string. Setting either property also switches the operation mode. Both values
/// are kept across switches, so going back to brush mode restores the previous brush.
/// </summary>
public class ZPaintController
{
    ZPaintOperation _operation;
    short _currentBrush;
    string _currentBooster = string.Empty;

    public ZPaintController()
    {
    }

    public ZPaintOperation operation { get { return _operation; } }
    public bool isUsingBrush
    {
        get { return _operation == ZPaintOperation.PALETEE; }
    }
    public bool IsCurrentBrush(short brush)
    {
        return _operation == ZPaintOperation.PALETEE && brush == _currentBrush;
    }
    public short CurrentBrush
    {
        get { return _currentBrush; }
        set
        {
            _operation = ZPaintOperation.PALETEE;
            _currentBrush = value;
        }
    }
    public string CurrentBooster
    {
        get { return _currentBooster; }
        set
        {
            _operation = ZPaintOperation.BOOSTER;
            _currentBooster = value;
        }
    }


    public void Reset(short brush)
    {
        CurrentBrush = brush;
    }
    public void ResetToLastBrush()
    {
        // Reassigning the stored brush only flips the mode back to PALETEE and leaves the brush
        // value unchanged.
        CurrentBrush = _currentBrush;
    }
}
