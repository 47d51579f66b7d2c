/*
 * Keeps a UI Text showing the current-language translation of a string ID, with optional
 * formatting parameters. On every language change it redraws the text in the manager's current
 * font. The static SetText overloads attach or reuse the component, store the ID with the
 * parameter kind and value, and refresh at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZLocalizeLabel : MonoBehaviour
{
    public enum ParamType
    {
        NONE,
        INT,
        FLOAT,
        STRING,
        OBJECTS,
    };

	/// <summary>
	/// Defaults to NONE, so a label set up in the editor translates orgText without parameters.
	/// </summary>
	[HideInInspector]
	ParamType _paramType;

	public string orgText;

    Text _label;
    int _intParam;
    float _floatParam;
    string _stringParam;
    object[] _objectsParam;

    void Awake()
    {
		if (orgText != null) {
			// The trimmed text serves as the string-table ID; text passed to SetText is not
			// trimmed.
			orgText = orgText.Trim();
		}

        _label = GetComponent<Text>();
        Singleton<ZLocalizationManager>.Instance.LanguangeChangeEvent += OnLanguageChange;
        UpdateText();
    }

    void OnDestroy()
    {
        if (Singleton<ZLocalizationManager>.Instance != null)
        {
            Singleton<ZLocalizationManager>.Instance.LanguangeChangeEvent -= OnLanguageChange;
        }
    }

    void OnLanguageChange(string lang)
    {
        UpdateText();
    }

    void UpdateText()
    {
        // Both guards make UpdateText do nothing until Awake has found the Text and an ID is set.
        if (_label == null)
        {
            return;
        }

        if (orgText == null)
        {
            return;
        }

        var font = Singleton<ZLocalizationManager>.Instance.CurrentFont;
        // The font is assigned only when the manager has one and it differs from the label's.
        if(font != null && _label.font != font)
        {
            _label.font = font;
        }

        string text = orgText;
        switch (_paramType)
        {
            case ParamType.INT:
                text = Singleton<ZLocalizationManager>.Instance.Translate(orgText, _intParam);
                break;
            case ParamType.FLOAT:
                text = Singleton<ZLocalizationManager>.Instance.Translate(orgText, _floatParam);
                break;
            case ParamType.STRING:
                text = Singleton<ZLocalizationManager>.Instance.Translate(orgText, _stringParam);
                break;
            case ParamType.OBJECTS:
                // The array goes to the object[] overload, so its elements fill {0}, {1} and so on
                // in turn.
                text = Singleton<ZLocalizationManager>.Instance.Translate(orgText, _objectsParam);
                break;
            default:
                text = Singleton<ZLocalizationManager>.Instance.Translate(orgText);
                break;
        }

        _label.text = text;
    }

    private static ZLocalizeLabel GetOrCreate(Component comp, string text)
    {
        var label = comp.GetComponent<ZLocalizeLabel>();
        if (label == null)
        {
            // Awake can run here while orgText is still unset and then does nothing; the SetText
            // caller's UpdateText draws the text.
            label = comp.gameObject.AddComponent<ZLocalizeLabel>();
        }
        label.orgText = text;

        return label;
    }

    public static ZLocalizeLabel SetText(Component comp, string text)
    {
        var label = GetOrCreate(comp, text);
        // Resetting the kind matters when a label that was formerly set with a parameter is
        // reused.
        label._paramType = ParamType.NONE;
        label.UpdateText();

        return label;
    }

    public static ZLocalizeLabel SetText(Component comp, string text, int param)
    {
        var label = GetOrCreate(comp, text);
        label._paramType = ParamType.INT;
        label._intParam = param;
        label.UpdateText();

        return label;
    }

    public static ZLocalizeLabel SetText(Component comp, string text, float param)
    {
        var label = GetOrCreate(comp, text);
        label._paramType = ParamType.FLOAT;
        label._floatParam = param;
        label.UpdateText();

        return label;
    }

    public static ZLocalizeLabel SetText(Component comp, string text, string param)
    {
        var label = GetOrCreate(comp, text);
        label._paramType = ParamType.STRING;
        label._stringParam = param;
        label.UpdateText();

        return label;
    }

    public static ZLocalizeLabel SetText(Component comp, string text, object[] param)
    {
        var label = GetOrCreate(comp, text);
        label._paramType = ParamType.OBJECTS;
        label._objectsParam = param;
        label.UpdateText();

        return label;
    }
}
