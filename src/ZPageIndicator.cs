/*
 * Shows a row of page dots, one per page, and highlights the current one. Awake seeds the list
 * with the template icon, so the list is never empty. Setting count grows the list by cloning that
 * icon or hides the surplus. Setting index swaps the sprites of the old and new dot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HorizontalLayoutGroup))]
public class ZPageIndicator : ZComponentBase {

    public Image _icon;

    public Sprite _enableSprite;
    public Sprite _disableSprite;

    private int _count;
    private int _index;

    private List<Image> _iconList;

    private HorizontalLayoutGroup _layout;
	// Use this for initialization
	void Awake () {
        _layout = GetComponent<HorizontalLayoutGroup>();
        _layout.childAlignment = TextAnchor.MiddleCenter;

        _iconList = new List<Image>();
        _icon.sprite = _disableSprite;
        _iconList.Add(_icon);
	}

    public int count
    {
        set
        {
            _count = value;
            UpdateIcons();
        }
        get
        {
            return _count;
        }
    }

    public int index
    {
        set
        {
            // The index is not range-checked, so it must stay below the icon list's size.
            _iconList[_index].sprite = _disableSprite;
            _index = value;
            _iconList[_index].sprite = _enableSprite;
        }

        get
        {
            return _index;
        }
    }




    void UpdateIcons()
    {
        // Skips the work when the list is already the right size and its last icon is shown, e.g.
        // count 3 with three icons and the third active.
        if(_iconList.Count == _count && _iconList[_count - 1].gameObject.activeSelf)
        {
            return;
        }

        if(_iconList.Count > _count)
        {
            for(int i=0;i<_iconList.Count;i++)
            {
                _iconList[i].gameObject.SetActive(i<_count);
            }
        }
        else
        {
            for(int i=0;i<_count;i++)
            {
                if (i < _iconList.Count)
                {
                    _iconList[i].gameObject.SetActive(true);
                }
                else
                {
                    // Clones are parented here so the HorizontalLayoutGroup centers them with the
                    // rest.
                    _iconList.Add(GameObject.Instantiate(_icon.gameObject,this.transform).GetComponent<Image>());
                }
            }
        }
    }
}
