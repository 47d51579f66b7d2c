/*
 * Wraps a recycling scroll list adapter behind callbacks. Init copies the item count and prefab
 * into the serialized params, builds a ZScrollRectAdapter, hands it the create, fill, height and
 * width delegates, and then sizes it. The adapter calls back to size items, create views holders
 * and fill new or recycled ones. Refresh and ScrollTo forward to the adapter, so Init must run
 * before either.
 */
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class ZScrollRectLoop : MonoBehaviour
{
    public ZParams adapterParams;
    ZScrollRectAdapter adapter;

    public delegate void OnUpdateViewsHolder(ZItemViewsHolder item);
    public delegate ZItemViewsHolder OnCreateItem(int index);
    public delegate float GetItemHeight(int index);
    public delegate float GetItemWidth(int index);

    public void Init(int count, RectTransform prefab, OnCreateItem createItem, OnUpdateViewsHolder fillItem,GetItemHeight getHeight = null,GetItemWidth getWidth = null)
    {
        // Brings canvas layout up to date before the adapter reads rect sizes.
        Canvas.ForceUpdateCanvases();

        adapterParams.NumberOfItems = count;
        if (prefab != null)
        {
            adapterParams.prefab = prefab;
        }
        else
        {
            // Only logs; setup goes on with whatever prefab the params already hold.
            Debug.LogError("must have a prefab");
        }

        adapter = new ZScrollRectAdapter();
        adapter.CreateItem = createItem;
        adapter.FillItem = fillItem;

        adapter.GetHeight = getHeight;
        adapter.GetWidth = getWidth;

        adapter.Init(adapterParams);
        // Builds the initial items from the count copied into the params.
        adapter.ChangeItemCountTo(adapterParams.NumberOfItems);
    }

    public ZItemViewsHolder GetItemViewsHolder(int index)
    {
        return adapter.GetItemViewsHolderIfVisible(index);
    }

    public void Refresh(int count)
    {
        adapterParams.NumberOfItems = count;
        adapter.ChangeItemCountTo(count);
    }

    /// <summary>
    /// Both paths pass the same 0.5f, 0.5f values; only the smooth path adds a 1f duration.
    /// </summary>
    public void ScrollTo(int index, bool immediately)
    {
        if (immediately)
        {
            adapter.ScrollTo(index, 0.5f, 0.5f);
        }
        else
        {
            adapter.SmoothScrollTo(index, 1f, 0.5f, 0.5f, null);
        }
    }

    void OnDestroy()
    {
        // The adapter exists only if Init ran.
        if (adapter != null)
            adapter.Dispose();
    }
}

public class ZItemViewsHolder : BaseItemViewsHolder
{
}

[System.Serializable]
public class ZParams : BaseParams
{
    public RectTransform prefab;
    public int NumberOfItems;
}

public class ZScrollRectAdapter : ScrollRectItemsAdapter8<ZParams,ZItemViewsHolder>
{
    public ZScrollRectLoop.OnCreateItem CreateItem;
    public ZScrollRectLoop.OnUpdateViewsHolder FillItem;
    public ZScrollRectLoop.GetItemHeight GetHeight;
    public ZScrollRectLoop.GetItemWidth GetWidth;

    protected override float GetItemHeight(int index)
    {
        if (GetHeight != null)
            return GetHeight(index);

        // With no height callback, every item uses the prefab's height, e.g. a 120-high prefab
        // gives 120 for every index.
        return _Params.prefab.rect.height;//每一个都是一样的高度
    }

    protected override float GetItemWidth(int index)
    {
        if (GetWidth != null)
            return GetWidth(index);

        return _Params.prefab.rect.width;//每一个都是一样的宽度
    }

    protected override ZItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        ZItemViewsHolder item = null;
        // With no create callback, a plain holder is built from the prefab at that index.
        if (CreateItem != null)
        {
            item = CreateItem(itemIndex);
        } else {
            item = new ZItemViewsHolder();
            item.Init(_Params.prefab, itemIndex, true, true);
        }

        return item;
    }

    protected override void UpdateViewsHolder(ZItemViewsHolder newOrRecycled)
    {
        if (FillItem != null)
            FillItem(newOrRecycled);
    }
}
