/*
 * Runs a shared overlay layer that reacts to game events: queued centre prompts, a sliding tip
 * banner, items flying toward on-screen targets, a colour fade and an animation-driven loading
 * fade. Awake registers one listener per event type. PromptShowText requests are queued, and
 * Update starts the next one only while the prompt label is hidden, so prompts play one after
 * another. Tip, fade and fly animations are DOTween sequences whose completion handlers hide
 * objects, destroy clones and call the caller's callbacks. The "ShowTip" tween id and the
 * lastFadeTween field let a new request cut off the previous animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Path of a FlyGameObject; Bezier is the default.
/// </summary>
public enum FlyCurveType
{
  Bezier,
  Line,
}

public class ZCommonPromptLayer : ZComponentBase
{
  /// <summary>
  /// Holds one queued PromptShowText request. When the prompt finishes, the callback receives the
  /// text and the needContinue flag.
  /// </summary>
  public class PromptUnit
  {
    public string text;
    public Callback callback;
    public bool needContinue;

    public delegate void Callback(string text, bool needContinue);
  }

  /// <summary>
  /// Pending prompts, drained one at a time by Update.
  /// </summary>
  private Queue<PromptUnit> _promptTextQueue = new Queue<PromptUnit>();

  private ZAnimationEvent animationEvent;
  public Text promptLabel;
  public Transform tip;

  public Transform effect;

  public Text promptTipLabel;

  public GameObject fade;

  public GameObject finish;

  public Image fadeImage;
  public Animation fadeAnimation;
  private GameObject tipGo;
  /// <summary>
  /// Height of the tip rect, read in Awake and used as the tip's starting local Y.
  /// </summary>
  private float tipHeight;
  /// <summary>
  /// The running screen fade, kept so a new fade can finish it first.
  /// </summary>
  private Tweener lastFadeTween;

  void Awake()
  {
    tipGo = tip.gameObject;
    tipGo.SetActive(false);
    var eventComp = GetEventComp();
    eventComp.Listen<GameEvents.PromptShowText>((evt) =>
    {
      var promptUnit = new PromptUnit();
      promptUnit.text = evt.text;
      promptUnit.callback = evt.callback;
      promptUnit.needContinue = evt.needContinue;
      _promptTextQueue.Enqueue(promptUnit);
    });

    eventComp.Listen<GameEvents.PromptShowTip>((evt) =>
    {
      // Killing with complete set to true finishes a running tip, which fires its OnComplete and
      // hides the tip, before ShowTip shows the new text.
      DOTween.Kill("ShowTip", true);
      ShowTip(evt.text);
    });

    eventComp.Listen<GameEvents.DialogSwitch>((evt) =>
    {
      // On a dialog switch, the tip is stopped without completing and is hidden directly.
      DOTween.Kill("ShowTip", false);
      tipGo.SetActive(false);
    });

    eventComp.Listen<GameEvents.FlyGameObject>((evt) =>
    {
      Fly(evt);
    });

    eventComp.Listen<GameEvents.ScreenFade>((evt) =>
    {
      ScreenFade(evt.fadeIn, evt.callBack);
    });

    eventComp.Listen<GameEvents.LoadingFade>((evt) =>
    {
      LoadingFade(evt.fadeIn, evt.callBack);
    });

    eventComp.Listen<GameEvents.PromptFinish>((evt) =>
    {
      // If the layer has no finish object, the event is ignored. Otherwise finish plays its appear
      // animation and hides itself when the animation ends.
      if (finish == null)
      {
        return;
      }
      finish.SetActive(true);
      GameUtils.PlayObjectAnimation(this, finish, "Tips_appear", () =>
      {
        finish.SetActive(false);
      });
    });

    // ShowTip reads this value, so tips depend on Awake having run.
    tipHeight = tip.GetComponent<RectTransform>().rect.height;
  }

  private void ShowText(PromptUnit promptUnit)
  {
    promptLabel.SetText(promptUnit.text);
    promptLabel.gameObject.SetActive(true);

    // Timeline: scale from 0.5 to 1.2 in 0.3 s, settle to 1 in 0.1 s, then hold 1.6 s. Each prompt
    // lasts 2.0 s before it hides and calls back.
    promptLabel.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
    promptLabel.transform.localRotation = Quaternion.identity;
    var tween = DOTween.Sequence();
    tween.Append(promptLabel.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f));
    tween.Append(promptLabel.transform.DOScale(Vector3.one, 0.1f));
    tween.AppendInterval(1.6f);
    tween.OnComplete(() =>
    {
      // Hiding the label is what lets Update dequeue the next prompt.
      promptLabel.gameObject.SetActive(false);
      if (promptUnit.callback != null)
      {
        promptUnit.callback(promptUnit.text, promptUnit.needContinue);
      }
    });
  }

  private void ShowTip(string text)
  {
    promptTipLabel.text = text;

    tip.localRotation = Quaternion.identity;

    tip.localScale = Vector3.one;
    // Tip timeline: start at Y = tipHeight, move to 0 in 0.33 s, hold 0.5 s, move to Y = 100 in
    // 0.33 s, hold 1 s, then hide. That is about 2.16 s in all.
    tip.localPosition = new Vector3(0, tipHeight, 0);
    tipGo.SetActive(true);
    var tween = DOTween.Sequence();
    // This id lets the PromptShowTip and DialogSwitch listeners kill this sequence.
    tween.SetId("ShowTip");

    var tt = tip.DOLocalMoveY(0, 0.33f);
    // The tip sound plays when the slide-in tween starts, not when ShowTip is called.
    tt.OnPlay(() =>
    {
      GetEventComp().Send(GameEvents.PlaySound.Create("tips", 1f));
    });
    tween.Append(tt);
    tween.AppendInterval(0.5f);
    tt = tip.DOLocalMoveY(100, 0.33f);

    tween.Append(tt);
    tween.AppendInterval(1f);
    tween.OnComplete(() =>
    {
      tipGo.SetActive(false);
    });
  }

  void Update()
  {
    // At most one prompt starts per frame, and only while none is visible.
    if ((_promptTextQueue.Count > 0) && !promptLabel.gameObject.activeSelf)
    {
      var promptUnit = _promptTextQueue.Dequeue();
      this.ShowText(promptUnit);
    }
  }

  void OnLanguageChange(string lang)
  {
    // For "KR" the GodoB font is used, and Arial Black for any other value. If a font fails to
    // load, the label keeps its current font.
    if (lang == "KR")
    {
      var fo = Resources.Load<Font>("Fonts/GodoB");
      if (fo != null)
      {
        promptLabel.font = fo;
      }
      return;
    }

    var font = Resources.Load<Font>("Fonts/Arial Black");
    if (font != null)
    {
      promptLabel.font = font;
    }
  }

  private void Fly(GameEvents.FlyGameObject evt)
  {
    // With needClone, the original stays in place and a copy flies. Without it, the object itself
    // is moved under the effect layer.
    bool needClone = evt.needClone;

    GameObject clone = null;
    if (needClone)
    {
      clone = Instantiate<GameObject>(evt.toFly);
    }
    else
    {
      clone = evt.toFly;
    }
    // Reparenting keeps the world position. The position is then set to the source's position, and
    // the scale is reset to one.
    clone.transform.SetParent(effect, true);
    clone.transform.position = evt.toFly.transform.position;
    clone.transform.localScale = Vector3.one;

    var onFinish = evt.onFinish;
    GameObject flyTo = null;
    if (evt.flyTo != null)
    {
      flyTo = evt.flyTo;
    }
    else
    {
      // An explicit flyTo takes priority. Otherwise the target is looked up from the item type,
      // and that lookup can return null.
      flyTo = GetTargetByFlyType(evt.type);
    }
    if (flyTo != null)
    {
      if (evt.curveType == FlyCurveType.Bezier)
      {
        var tween = DOTween.Sequence();

        var powPath = new Vector3[11];

        // The control point sits halfway along the path and is pushed sideways by half the path
        // length along the perpendicular (-y, x). Example: start (0,0) and target (2,0) give dir
        // (2,0), perpendicular (0,2) and middle point (1,1).
        var dir = flyTo.transform.position - clone.transform.position;
        var perpendDir = new Vector3(-dir.y, dir.x, 0);
        var middlePoint = clone.transform.position + dir * 0.5f + perpendDir * 0.5f;

        // Eleven samples at t = 0, 0.1, ... 1.0 form the polyline that DOPath follows in linear
        // mode.
        for (int i = 0; i < 11; i++)
        {
          powPath[i] = GameUtils.CalculateCubicBezierPoint(i * 0.1f, clone.transform.position, middlePoint, flyTo.transform.position);
        }
        

        var moveTween = clone.transform.DOPath(powPath, evt.dulation, PathType.Linear, PathMode.Full3D, 10);
        tween.Append(moveTween);

        var flyToRect = flyTo.GetComponent<RectTransform>();
        var cloneRect = clone.GetComponent<RectTransform>();

        if (flyToRect != null && cloneRect != null)
        {
          // The clone is scaled so its width matches the target's rect width; for example, 60 /
          // 120 gives 0.5. A zero-width clone skips scaling, which avoids dividing by zero.
          if (cloneRect.rect.width > 0)
          {
            var scaleValue = flyToRect.rect.width / cloneRect.rect.width;
            // Joined with a duration of dulation + 0.5, this scale outlasts the move, so
            // OnComplete fires half a second after arrival.
            tween.Join(clone.transform.DOScale(new Vector3(scaleValue, scaleValue, 1), evt.dulation + 0.5f));
          }
        }
        tween.OnComplete(() =>
        {
          if (needClone)
          {
            Destroy(clone);
          }

          onFinish();
        });
      }
      else if (evt.curveType == FlyCurveType.Line)
      {
        var flyAnimation = clone.GetComponent<Animation>();
        if (flyAnimation != null)
        {
          // Plays the first clip-bearing state of the clone's Animation, if any, alongside the
          // straight move.
          var clipCount = flyAnimation.GetClipCount();
          if (clipCount > 0)
          {
            string name = null;
            foreach (AnimationState item in flyAnimation)
            {
              if (item.clip != null)
              {
                name = item.clip.name;
                break;
              }
            }

            if (name != null)
            {
              flyAnimation.Play(name);
            }
          }
        }
        var tween = DOTween.Sequence();
        var moveTween = clone.transform.DOMove(flyTo.transform.position, evt.dulation);
        tween.Append(moveTween);
        tween.OnComplete(() =>
        {
          if (needClone)
          {
            Destroy(clone);
          }

          onFinish();
        });
      }
    }
    else
    {
      // With no target there is no animation: a clone is destroyed and onFinish still runs
      // immediately.
      if (needClone)
      {
        Destroy(clone);
      }

      onFinish();
    }
  }

  private GameObject GetTargetByFlyType(ZUserData.ItemType type)
  {
    GameObject flyTo = null;
    var soundName = string.Empty;
    if (type == ZUserData.ItemType.COIN)
    {
      var coinLabels = Singleton<ZUIManager>.Instance.gameObject.GetComponentsInChildren<ZUserCoinLabel>();
      ZUserCoinLabel targetLabel = null;
      // Among all coin labels under the UI manager, the pick is replaced whenever
      // GameUtils.CompareHierarchy(current, candidate) is negative. The first pass compares the
      // first label with itself.
      for (int i = 0; i < coinLabels.Length; ++i)
      {
        if (targetLabel == null)
        {
          targetLabel = coinLabels[i];
          flyTo = targetLabel.coinSprite.gameObject;
        }

        var other = coinLabels[i];
        if (GameUtils.CompareHierarchy(targetLabel.transform, other.transform) < 0)
        {
          targetLabel = other;
          flyTo = targetLabel.coinSprite.gameObject;
        }

      }
      soundName = "coin_fly";
    }
    else if (type == ZUserData.ItemType.GEM)
    {
      // Gem labels are chosen with the same rule as coin labels.
      var gemLabels = Singleton<ZUIManager>.Instance.gameObject.GetComponentsInChildren<ZUserGemLabel>();
      ZUserGemLabel targetLabel = null;
      for (int i = 0; i < gemLabels.Length; ++i)
      {
        if (targetLabel == null)
        {
          targetLabel = gemLabels[i];
          flyTo = targetLabel.gemSprite.gameObject;
        }

        var other = gemLabels[i];
        if (GameUtils.CompareHierarchy(targetLabel.transform, other.transform) < 0)
        {
          targetLabel = other;
          flyTo = targetLabel.gemSprite.gameObject;
        }
      }
      soundName = "gem_fly";
    }

    // Item types other than COIN and GEM leave flyTo null and only log. The fly sound plays only
    // when a target was found.
    if (flyTo == null)
    {
      Debug.LogError("can 't find flyToGameObject flyType is " + type.ToString());
    }
    else if (!string.IsNullOrEmpty(soundName))
    {
      GetEventComp().Send(GameEvents.PlaySound.Create(soundName, 1f));
    }

    return flyTo;
  }

  private void LoadingFade(bool fadeIn, Action callBack)
  {
    // Does nothing unless the animation and its clip are set. The ZAnimationEvent component is
    // looked up once and cached.
    if (fadeAnimation != null && fadeAnimation.clip != null)
    {
      if (animationEvent == null)
      {
        animationEvent = fadeAnimation.GetComponent<ZAnimationEvent>();
      }

      if (fadeIn)
      {
        fade.SetActive(true);
        animationEvent.ClearEvent();
        // Fade-in plays the clip. When ZAnimationEvent fires this handler, it freezes the clip by
        // setting speed to 0 and then calls back, so the fade stays covering the screen.
        animationEvent.AddEvent(() =>
        {
          fadeAnimation[fadeAnimation.clip.name].speed = 0;
          if (callBack != null)
          {
            callBack();
          }
        });
        fadeAnimation.gameObject.SetActive(true);
        fadeAnimation.Play();
      }
      else
      {
        animationEvent.ClearEvent();
        animationEvent.AddEvent(() =>
        {
        });
        animationEvent.AddEvent(()=>
        {
          fade.SetActive(false);
          fadeAnimation.gameObject.SetActive(false);
          if (callBack != null)
          {
            callBack();
          }
        });
        // Fade-out replaces the registered handlers and resumes the frozen clip at speed 1. The
        // second handler hides the fade objects and calls back.
        fadeAnimation[fadeAnimation.clip.name].speed = 1;
      }
    }
  }

  private void ScreenFade(bool fadeIn, Action callBack)
  {
    if (lastFadeTween != null)
    {
      // Completing the previous tween runs its OnComplete, including its callback and, for a
      // fade-out, hiding the fade, before the new fade starts.
      lastFadeTween.Kill(true);
    }    
    if(fadeIn)
	{
          fade.SetActive(true);
          // Both directions tween fadeImage toward black over 1.3 s: alpha 1 to cover, alpha 0 to
          // uncover. The fade object is hidden only after an uncover completes.
          lastFadeTween = fadeImage.DOColor(new Color(0,0,0,1), 1.3f).OnComplete(()=>{	
            if(callBack != null) {callBack();}
		});
        }else
        {
          lastFadeTween = fadeImage.DOColor(new Color(0,0,0,0), 1.3f).OnComplete(()=>{
                  fade.SetActive(false);
            if(callBack != null) {callBack();}
		});
        }
  }
}
