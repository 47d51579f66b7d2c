/*
 * Declares four text labels for price and plan details and the button handlers for buying a week,
 * month or year plan, restoring a purchase and opening purchase help, on top of
 * ZPurchaseDialogBase.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SuperScrollView;

public class ZMainDetailedPurchase : ZPurchaseDialogBase
{

    public Text m_TextBuy1Week;
    public Text m_TextBuy1WeekExtraInfo;
    public Text m_TextLocalizedPrice1Month;
    public Text m_TextLocalizedPrice1Year;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void OnPurchaseHelp()
    {
    }

    public void OnBuy1Week()
    {
    }
    public void OnBuy1Month()
    {
    }
    public void OnBuy1Year()
    {
    }
    public void OnRestorePurchase()
    {
    }
}
