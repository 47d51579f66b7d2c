/*
 * Describes one ad placement by partner name, unit id and eCPM, and is marked Serializable. There
 * are two kinds of sameness. Equals and GetHashCode include eCPM, while IsSamePlacement compares
 * only partner and unit id. CompareTo orders units by eCPM ascending, and ZBannerAdManager
 * reverses that order to try the highest-paying unit first.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ZAdUnit : IComparable<ZAdUnit> {
    public static string AD_UNIT_PARTNER_ADMOB = "admob";
    public static string AD_UNIT_PARTNER_FB = "facebook";

    /// <summary>
    /// Default interstitial unit, built with the admob partner and an eCPM of 0.
    /// </summary>
    public static readonly ZAdUnit INTER_AD_UNIT_DEFAULT = new ZAdUnit("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");


    public string adPartner;
    public string adUnitId;
    public float adECPM;

    public ZAdUnit () {
    }

    public ZAdUnit (string unitId) {
        adPartner = AD_UNIT_PARTNER_ADMOB;
        adUnitId = unitId;
        adECPM = 0.0f;
    }

    public ZAdUnit(string partner, string unitId) {
        adPartner = partner;
        adUnitId = unitId;
        adECPM = 0.0f;
    }

    public ZAdUnit (string partner, string unitId, float eCPM) {
        adPartner = partner;
        adUnitId = unitId;
        adECPM = eCPM;
    }

    /// <summary>
    /// Two units with the same partner and id but different eCPM match here yet are not Equal.
    /// </summary>
    public bool IsSamePlacement(ZAdUnit unit) {
        return adPartner == unit.adPartner && adUnitId == unit.adUnitId;
    }

    #region Override Object methods

    public override bool Equals(object obj) {
        if (obj == null || obj.GetType() != GetType()) {
            return false;
        }
        ZAdUnit other = (ZAdUnit)obj;
        return (adPartner.Equals(other.adPartner)) && (adUnitId.Equals(other.adUnitId)) && (adECPM.Equals(other.adECPM));
    }
    public override int GetHashCode() { // for Equality purpose
        return adPartner.GetHashCode() ^ adUnitId.GetHashCode() ^ adECPM.GetHashCode();
    }
    #endregion Override Object methods

    #region IComparable Methods
    /// <summary>
    /// A null unit sorts before any real one. For example, units at 2.0 and 0.5 sort as 0.5, 2.0.
    /// </summary>
    public int CompareTo(ZAdUnit compareUnit) { // for Sort purpose
        if (compareUnit == null) {
            return 1;
        }
        else {
            return adECPM.CompareTo(compareUnit.adECPM);
        }
    }
    #endregion IComparable Methods

    public override string ToString() {
        return adPartner + ":" + adUnitId + ":" + adECPM.ToString();
    }
};
