/*
 * Shows the cover over an event image. SetState picks which of the lock, countdown, wait-for-open,
 * video and festival nodes are visible, SetCDTime writes the countdown text, and PlayOpen reveals
 * the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZEventImageCover : ZComponentBase
{
    public enum CoverState
    {
        OPEN,
        LOCKED,
        COUNTING_DOWN,
        WAITING_FOR_OPEN,
        WAITING_FOR_OPEN_WITH_VIDEO
    }
    public bool hasUsed { get { return _hasUsed; } }

    public GameObject lockNode;
    public GameObject lockCountingNode;
    public GameObject lockNormalNode;
    public GameObject waitForOpenNode;
    public GameObject videoNode;
    public GameObject festivalNode;
    public Text cooldown;

    private bool _hasUsed;
    private Animation _anim;

    private void Awake()
    {
        _anim = GetComponentInChildren<Animation>();
    }

    /// <summary>
    /// OPEN turns every node off. COUNTING_DOWN shows lockNode with lockCountingNode, and
    /// WAITING_FOR_OPEN_WITH_VIDEO shows waitForOpenNode with videoNode instead of festivalNode.
    /// </summary>
    public void SetState(CoverState state)
    {
        lockNode.SetActive(state == CoverState.LOCKED || state == CoverState.COUNTING_DOWN);
        lockNormalNode.SetActive(state == CoverState.LOCKED);
        lockCountingNode.SetActive(state == CoverState.COUNTING_DOWN);
        waitForOpenNode.SetActive(state == CoverState.WAITING_FOR_OPEN || state == CoverState.WAITING_FOR_OPEN_WITH_VIDEO);
        videoNode.SetActive(state == CoverState.WAITING_FOR_OPEN_WITH_VIDEO);
        festivalNode.SetActive(state == CoverState.WAITING_FOR_OPEN);
    }

    /// <summary>
    /// If Awake found no Animation, the cover just switches to OPEN and hasUsed stays false.
    /// </summary>
    public void PlayOpen()
    {
        if (_anim != null)
        {
            _hasUsed = true;
            _anim.Play("image_cover_open", PlayMode.StopAll);
        }
        else
        {
            SetState(CoverState.OPEN);
        }
    }

    public void SetCDTime(string txt)
    {
        cooldown.text = txt;
    }
}
