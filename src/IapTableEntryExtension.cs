/*
 * Extension methods over the IAP store table that pick each entry's Android product identifier on
 * Android and its iOS identifier on any other platform, and find entries by that identifier.
 */
using UnityEngine;
using System.Security;

public static class IapTableEntryExtension {
	public static string GetPlatformIdentifier(this ZTableIapStore.Entry entry) {
		if(Application.platform == RuntimePlatform.Android) {
			return entry.ProductIdentifierAndroid;
		}
		return entry.ProductIdentifierIos;
	}

	public static float GetPriceDollar(this ZTableIapStore.Entry entry) {
		return entry.PriceDollar;
	}

	public static int GetFreeDays(this ZTableIapStore.Entry entry) {
		return entry.SubscriptionFreeDays;
	}

	/// <summary>
	/// Scans the entries in list order and returns the first whose identifier for the current
	/// platform equals id, or null when none match.
	/// </summary>
	public static ZTableIapStore.Entry GetEntryByIdentifier(this ZTableIapStore table, string id) {
		var entries = table.entries;
		for(int i = 0; i < entries.Count; i++) {
			if(entries[i].GetPlatformIdentifier() == id) {
				return entries[i];
			}
		}
		return null;
	}
}
