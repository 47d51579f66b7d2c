/*
 * Checks the event bus inside the test process. Events sent from one component reach listeners on
 * another, and a defined property is delivered as soon as someone listens and again on
 * NotifyProperty. Listeners whose owner is destroyed receive nothing. A listener that removes
 * others and sends again in the middle of a send leaves the outer pass working. The tests run in
 * the "engine" collection because they share engine statics.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The event bus as every component reaches it: ZComponentBase.GetEventComp → ZGameEventComponent → ZEventManager.
[Collection("engine")]
public class EventBusTests
{
    /// <summary>
    /// Owner is an empty subclass that exists only to put a ZComponentBase on a GameObject.
    /// </summary>
    class Owner : ZComponentBase { }

    [Fact]
    public void ListenSendObserveAndForgetDestroyedOwners()
    {
        Owner sender = new GameObject("sender").AddComponent<Owner>();
        Owner listener = new GameObject("listener").AddComponent<Owner>();
        List<string> got = new List<string>();

        listener.GetEventComp().Listen<GameEvents.GameStart>(e => got.Add("start"));
        sender.GetEventComp().Send(GameEvents.GameStart.Create());
        Assert.Equal(new[] { "start" }, got);

        bool shown = true;
        // DefineProperty registers a getter, and the captured "shown" variable is read each time
        // the property is delivered.
        sender.GetEventComp().DefineProperty<GameEvents.BannerState>(() => GameEvents.BannerState.Create(shown));
        listener.GetEventComp().Listen<GameEvents.BannerState>(e => got.Add("banner " + e.show));
        // Listen alone delivers the current value, with no Send in between.
        Assert.Equal("banner True", got[^1]);
        shown = false;
        sender.GetEventComp().NotifyProperty<GameEvents.BannerState>();
        Assert.Equal("banner False", got[^1]);

        Object.DestroyImmediate(listener.gameObject);
        int before = got.Count;
        sender.GetEventComp().Send(GameEvents.GameStart.Create());
        sender.GetEventComp().NotifyProperty<GameEvents.BannerState>();
        // Neither the plain event nor the property reaches the destroyed listener, so the count
        // stays the same.
        Assert.Equal(before, got.Count);

        // a listener drops the two older ones and sends again: the inner pass must not sweep under the outer one
        ZGameEventComponent ec = sender.GetEventComp();
        ZEventListener a = ec.Listen<GameEvents.GameStart>(e => got.Add("a")), b = ec.Listen<GameEvents.GameStart>(e => got.Add("b"));
        ec.Listen<GameEvents.GameStart>(e =>
        {
            got.Add("c");
            // The nested send adds a second "c", which makes the count before + 2, so the inner
            // call returns and the nesting stops at one level.
            if (got.Count > before + 1) return;
            ZEventManager.Instance.RemoveListener(a);
            ZEventManager.Instance.RemoveListener(b);
            ec.Send(GameEvents.GameStart.Create());
        });
        ec.Send(GameEvents.GameStart.Create());
        // Only "c, c" is recorded: c ran before a and b in the outer pass, and once removed, a and
        // b were skipped in both passes.
        Assert.Equal(new[] { "c", "c" }, got.GetRange(before, got.Count - before));
    }
}
