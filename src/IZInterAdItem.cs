/*
 * Base for one interstitial ad source. Subclasses supply loading, showing and the staleness check.
 * This class holds the ad unit, the owning logic and an Enabled flag that the manager reads before
 * it picks an item to show.
 */
using UnityEngine;
using System;

public abstract class IZInterAdItem : IDisposable
{
    public bool Enabled { get; set; }

    protected ZAdUnit m_adUnit;
    protected ZLogicBase m_parentLogic;

    /// <summary>
    /// Marks the item enabled and stores the unit and parent logic; subclasses call this first and
    /// stop if it returns false.
    /// </summary>
    public virtual bool Init(ZAdUnit unit, ZLogicBase parentLogic)
    {
        this.Enabled = true;
        m_adUnit = unit;
        m_parentLogic = parentLogic;
        return true;
    }
    public abstract void Dispose();
    public abstract bool Load();
    public abstract bool IsLoaded();
    // true if we should abandon this ad and reload next relevant ad instead
    public abstract bool IsCachedAdOverdue();
    public abstract bool Show();

    public ZAdUnit GetAdUnit()
    {
        return m_adUnit;
    }

    public String GetAdUnitId()
    {
        return m_adUnit.adUnitId;
    }

    public float GetEcpm()
    {
        return m_adUnit.adECPM;
    }

    /// <summary>
    /// Copies only the eCPM, and only when partner and unit id both match the held unit; any other
    /// unit is ignored.
    /// </summary>
    public void UpdateAdUnit(ZAdUnit unit)
    {
        if (m_adUnit.adPartner == unit.adPartner && m_adUnit.adUnitId == unit.adUnitId)
        {
            m_adUnit.adECPM = unit.adECPM;
        }
    }

    private int CompareTo(IZInterAdItem comparePart)
    {

        if (comparePart == null)
        {
            return 1;
        }
        else
        {
            return this.GetEcpm().CompareTo(comparePart.GetEcpm());
        }
    }
}
