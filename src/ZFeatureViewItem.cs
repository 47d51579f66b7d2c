/*
 * Base for home feature entries. It holds a type that only this class or its subclasses can
 * assign, and the ZHomeFeatures window passed to SetFeatureWindow.
 */
using UnityEngine;

public class ZFeatureViewItem : ZComponentBase
{
    public enum FeatureType
    {
        VIDEO_IMAGE,
        PIC_IMPORT,
        FESTIVAL
    }

    public FeatureType type {
        get { return _type; }
    }
    protected FeatureType _type;
    protected ZHomeFeatures _featureWindow;

    public void SetFeatureWindow(ZHomeFeatures window)
    {
        _featureWindow = window;
    }
}
