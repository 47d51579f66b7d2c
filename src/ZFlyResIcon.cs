using UnityEngine;
using UnityEngine.UI;

public class ZFlyResIcon : MonoBehaviour {
	public Text count;
	// Use this for initialization
	void Start () {
	
	}

    public void SetCount(long val)
    {
        if (count != null)
        {
            // Shown as a gain with a plus sign and no decimals, so 500 reads as "+500".
            count.text = "+" + GameUtils.ToLocalizedString(val, "F0");
       }
    }
    // Update is called once per frame
    void Update () {
	
	}
}
