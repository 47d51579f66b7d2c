/*
 * Shows a modal message with one button or two and reports which button was pressed. Show pushes
 * the dialog through ZUIManager, stores the callback and toggles the button roots; OnButton passes
 * the index to the callback, then closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZCommonMessageDialog : ZGameDialogBase
{
  public Text messageLabel;
  public Text buttonOneLabel;
  public Text buttonLeftLabel;
  public Text buttonRightLabel;

  public GameObject buttonOne;
  public GameObject buttonTwo;

  private Action<int> _callback;

  public static int CLOSE_INDEX = -1;

  public static ZCommonMessageDialog Show(bool isTwoButton, Action<int> callback = null)
  {
    var dialog = Singleton<ZUIManager>.Instance.PushDialog("Common_Message_Dialog") as ZCommonMessageDialog;
    dialog._callback = callback;

    dialog.buttonOne.SetActive(!isTwoButton);
    dialog.buttonTwo.SetActive(isTwoButton);
    return dialog;
  }

  public void OnButton(int index)
  {
    if (_callback != null)
    {
      _callback.Invoke(index);
    }
    OnClose();
  }
}
