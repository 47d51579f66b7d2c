/*
 * Quit confirmation dialog: yes sends GameQuit, and no pops this dialog.
 */
using UnityEngine;

public class ZMainAndroidQuitDialog : ZGameDialogBase
{
  public void OnYes()
  {
    GetEventComp().Send(GameEvents.GameQuit.Create());
  }

  public void OnNo()
  {
    Singleton<ZUIManager>.Instance.PopDialog(this);
  }
}
