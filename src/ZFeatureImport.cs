/*
 * Carousel page whose import action sends ImportImageOpen, passing the import button's
 * RectTransform.
 */
using UnityEngine;

public class ZFeatureImport : ZFeatureViewItem
{
	public RectTransform _importButton;

	public ZFeatureImport()
	{
		_type = ZFeatureViewItem.FeatureType.PIC_IMPORT;
	}

	public void OnImport()
	{
		GetEventComp().Send(GameEvents.ImportImageOpen.Create(_importButton));
	}
}
