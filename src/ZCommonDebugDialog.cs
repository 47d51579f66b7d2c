/*
 * Builds an in-game debug overlay that shows a keyed list of diagnostic values and a row of debug
 * action buttons. Load instantiates the dialog prefab under the UI canvas. Awake seeds the
 * entries, subscribes to game events and to Unity's log stream, and creates the buttons. Every
 * data source writes into the shared _logDict and then calls UpdateDict, which redraws the whole
 * dictionary into logLabel. Typed admin commands that start with "client:" go to OnClientCmd,
 * which shows or toggles ad-channel state.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;

public class ZCommonDebugDialog : ZComponentBase
{
  public GameObject panel;
  public GameObject scrollInfo;
  public GameObject scrollLog;
  public Text logLabel;
  public Text systemLogLabel;
  public Button buttonTemplate;
  public InputField adminInput;
  public Dropdown dropDown;
  public Dropdown adminDropDown;

  private bool fadeIn = false;

  /// <summary>
  /// Keyed diagnostic values. Writers use the indexer, so a repeated key replaces its old line
  /// instead of adding a new one.
  /// </summary>
  private Dictionary<string, string> _logDict = new Dictionary<string, string>();

  /// <summary>
  /// Reused by UpdateDict so that each refresh does not allocate a new builder.
  /// </summary>
  private StringBuilder _strBuf = new StringBuilder();

  public static void Load()
  {
    // The dialog is parented to the Canvas found above ZUIManager; if there is no such canvas,
    // nothing is created.
    Canvas canvas = Singleton<ZUIManager>.Instance.transform.FindParentType<Canvas>();
    if (canvas == null)
    {
      return;
    }
    GameObject clone = Instantiate(Resources.Load<GameObject>("Dialogs/Common_Debug_Dialog"));

    clone.SetActive(true);
    // worldPositionStays is false, so the clone keeps its prefab-local layout instead of being
    // shifted to preserve its world position.
    clone.transform.SetParent(canvas.transform, false);
  }

  private void UpdateDict()
  {
    // Setting Length to zero empties the reused builder. Each entry then becomes one "key: value"
    // line; for example, {"lang": "EN"} renders as "lang: EN\n".
    _strBuf.Length = 0;

    foreach (var pair in _logDict)
    {
      _strBuf.Append(pair.Key);
      _strBuf.Append(": ");
      _strBuf.Append(pair.Value);
      _strBuf.Append("\n");
    }
    logLabel.text = _strBuf.ToString();
  }


  private void Awake()
  {
    scrollInfo.SetActive(true);
    scrollLog.SetActive(false);
    panel.SetActive(false);

    // Add is used only for these first entries of a fresh dictionary. A second Add of the same key
    // would throw, which is why later updates use the indexer.
    _logDict.Add("env", ZGameConfig.BuildEnv + ":" + ZGameConfig.BuildNumber);
    _logDict.Add("native ver", 6.ToString());
    _logDict.Add("server", ZGameConfig.LoginServerAddress);
    _logDict.Add("group", Singleton<ZABTestManager>.Instance.GetGroup().ToString());
    UpdateDict();

    var eventComp = GetEventComp();
    // Any code can push a key/value pair through DebugSetValue; an existing key is overwritten.
    eventComp.Listen<GameEvents.DebugSetValue>((GameEvents.DebugSetValue evt) =>
    {
      _logDict[evt.key] = evt.value;
      UpdateDict();
    });

    eventComp.Listen<ZSettingEvents.CurrentLanguage>((evt) =>
    {
      _logDict["lang"] = evt.lang;
      UpdateDict();
    });

    this.SetupButtons();

    dropDown.ClearOptions();

    // Every Unity log message reaches HandleException, which keeps only exceptions.
    Application.logMessageReceived += HandleException;
  }

  private void Update()
  {
  }

  void HandleException(string condition, string stackTrace, LogType type)
  {
    // Only the latest exception is kept, under "error", as message plus stack trace. The panel is
    // then forced open.
    if (type == LogType.Exception)
    {
      StringBuilder strBuilder = new StringBuilder(condition);
      strBuilder.Append('\n');
      strBuilder.Append(stackTrace);
      _logDict["error"] = strBuilder.ToString();
      UpdateDict();
      panel.SetActive(true);
    }
  }

  private void SetButton(Button button, string text, UnityEngine.Events.UnityAction callback)
  {
    // The label is the first Text found under the button. AddListener appends, so listeners
    // already on the button stay in place.
    var label = button.transform.FindChildTypeRecursive<Text>();
    label.text = text;
    button.onClick.AddListener(callback);
  }

  private void AddButton(string text, UnityEngine.Events.UnityAction callback)
  {
    // Clones share the template's parent and are appended as its last children, so they line up in
    // creation order.
    GameObject clone = Instantiate(buttonTemplate.gameObject);
    clone.transform.SetParent(buttonTemplate.transform.parent, false);

    this.SetButton(clone.GetComponent<Button>(), text, callback);
  }

  private void SetupButtons()
  {
    // The template itself becomes the first button. It empties the dictionary and blanks the label
    // directly; entries come back as events write them again.
    this.SetButton(buttonTemplate, "清除", () =>
    {
      _logDict.Clear();
      logLabel.text = string.Empty;
    });

    var eventComp = GetEventComp();
    var userData = Singleton<ZGameRuntime>.Instance.userData;
    this.AddButton("本地登陆", () =>
    {
    });

    this.AddButton("DumpIAP All", () =>
    {
      // The three dump buttons all write the "iaprecord" key with different arguments, so each
      // dump replaces the previous one.
      _logDict["iaprecord"] = Singleton<ZGameRuntime>.Instance.userIAPData.GenerateDebugInfo(0);
      UpdateDict();
    });

    this.AddButton("DumpIAP Succeed", () =>
    {
      _logDict["iaprecord"] = Singleton<ZGameRuntime>.Instance.userIAPData.GenerateDebugInfo(1);
      UpdateDict();
    });
    this.AddButton("DumpIAP Status", () =>
    {
      _logDict["iaprecord"] = Singleton<ZGameRuntime>.Instance.userIAPData.GenerateDebugInfo(2);
      UpdateDict();
    });
    this.AddButton("ClearIAPRecord", () =>
    {
      Singleton<ZGameRuntime>.Instance.userIAPData.Clear(true);
    });
    this.AddButton("WelcomeIAP", () =>
    {
      GetEventComp().Send(GameEvents.IAP_TryShowPurchaseWelcome.Create(true));
    });

    this.AddButton("ABTest++", () =>
    {
      // DebugAddGroup returns the new group, which refreshes the "group" entry seeded in Awake.
      var group = Singleton<ZABTestManager>.Instance.DebugAddGroup();
      _logDict["group"] = group.ToString();
      UpdateDict();
    });
    this.AddButton("完成填色", () =>
    {
      // Does nothing when no level is loaded.
      if (Singleton<ZGameScene>.Instance.CurrentLevel != null)
      {
        Singleton<ZPixelLevelManager>.Instance.OnCheat(Singleton<ZGameScene>.Instance.CurrentLevel);
      }
    });

    this.AddButton("解锁全部", () =>
    {
      Singleton<ZPixelLevelManager>.Instance.AllDeblock = true;
    });
    this.AddButton("Android Back", () =>
    {
      Singleton<ZUIManager>.Instance.OnBackKey();
    });

  }

  public void OnShow()
  {
    // Toggles visibility; HandleException can also force the panel open.
    panel.SetActive(!panel.activeSelf);
  }
  public void OnAdminCmd()
  {
    var cmd = adminInput.text.Trim();
    // Whitespace-only input trims to empty and is ignored. Input without the "client:" prefix is
    // not handled.
    if (cmd == string.Empty)
    {
      return;
    }
    else if (cmd.StartsWith("client:", true, CultureInfo.CurrentCulture))
    {
      this.OnClientCmd(cmd);
      return;
    }

  }

  private void OnClientCmd(string cmd)
  {
    string[] cmds = cmd.Split(':');
    // This comparison is exact and case-sensitive, so input such as "Client:..." passes the prefix
    // test above but is rejected here.
    if (cmds[0] != "client")
    {
      return;
    }
    if (cmds.Length < 2)
    {
      return;
    }
    // For "showadinfo", ZAdLogic's debug info is written. "enable" and "disable" need exactly one
    // more part: "client:disable:x" splits to {"client","disable","x"} and calls
    // EnableAdChannel("x", false). Unknown subcommands have no effect.
    switch (cmds[1])
    {
      case "showadinfo":
        _logDict["adinfo"] = ZAdLogic.GenerateDebugAdInfo();
        UpdateDict();
        break;
      case "enable":
      case "disable":
        if (cmds.Length != 3)
        {
          return;
        }
        ZAdLogic.EnableAdChannel(cmds[2], cmds[1] == "enable");
        _logDict["adinfo"] = ZAdLogic.GenerateDebugAdInfo();
        UpdateDict();
        break;
    }
  }
}
