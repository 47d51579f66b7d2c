/*
 * Declares a dialog type on ZGameDialogBase that adds no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SuperScrollView;

public class ZMainListViewDialog : ZGameDialogBase
{
   
}
