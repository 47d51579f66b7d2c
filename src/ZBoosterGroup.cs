/*
 * Builds the booster bar by cloning a hidden prototype button once per booster table entry, in
 * table order, under the prototype's parent. Each clone is then initialised with its entry id and
 * this group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZBoosterGroup : ZComponentBase
{
    public ZBoosterButton boosterProto;
    private ZBoosterButton[] _boosters;
    private ZBoosterButton _selectedBooster;

    // Use this for initialization
    public void Start()
    {
        // Start is public, so a second call returns here instead of cloning another set of
        // buttons.
        if (_boosters != null)
        {
            return;
        }
        boosterProto.gameObject.SetActive(false);
        ZTableBooster boosterTable = ZTableManager.Instance.GetBooster();
        List<ZTableBooster.Entry> boosterList = boosterTable.entries;
        _boosters = new ZBoosterButton[boosterList.Count];
        for (int i = 0; i < boosterList.Count; ++i)
        {
            GameObject obj = GameObject.Instantiate(boosterProto.gameObject, Vector3.zero, Quaternion.identity, boosterProto.transform.parent);
            ZBoosterButton booster = obj.GetComponent<ZBoosterButton>();
            obj.SetActive(true);
            booster.Init(boosterList[i].Id, this);
            _boosters[i] = booster;
        }
    }
}
