/*
 * Wraps one pooled effect instance. Init measures how long its particle systems run. Play starts
 * them and, for one-shot plays, schedules the object to hide, return to its root and report IsDie,
 * which ZFXManager polls to recycle it.
 */
using UnityEngine;

public class ZFxObject : MonoBehaviour
{
    public bool isDie;
    public float duration;

    private ParticleSystem[] comps = null;
    private string fxName;

    private Transform root;

    public void Init(string name, Transform root)
    {
        // Duration is the largest start delay plus duration among child systems: systems of
        // 0.5+1.0 and 0+2.0 give 2.0, and no systems give 0.
        float max = 0.0f;
        comps = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < comps.Length; i++)
        {
            var main = comps[i].main;
            float t = main.startDelay.constant + comps[i].main.duration;
            if (t > max)
            {
                max = t;
            }
        }
        duration = max;
        fxName = name;
        this.root = root;
    }

    public void Play(bool loop = false)
    {
        gameObject.SetActive(true);
        // Play can run before Init, so Init runs here when needed, with the current parent as home.
        if (comps == null)
        {
            Init(fxName, transform.parent);
        }
        for (int i = 0; i < comps.Length; i++)
        {
            comps[i].loop = loop;
            comps[i].Play();
        }
        isDie = false;

        if (loop == false)
        {
            GameUtils.Delay(this, duration, delegate () {
                isDie = true;
                gameObject.SetActive(false);
                this.transform.SetParent(root);
            });
        }
    }

    /// <summary>
    /// Ends a looping play; after this, the manager's Update recycles the instance.
    /// </summary>
    public void StopAndDisable()
    {
        isDie = true;
        gameObject.SetActive(false);
        this.transform.SetParent(root);
    }

    private void OnDestroy()
    {
        ZFXManager.Instance.DestroyFX(this);
    }

    public bool IsDie()
    {
        return isDie;
    }

    public string Name()
    {
        return fxName;
    }
}
