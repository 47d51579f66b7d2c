using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The event bus as every component reaches it: ZComponentBase.GetEventComp → ZGameEventComponent → ZEventManager.
public class EventBusTests
{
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

        bool sound = true;
        sender.GetEventComp().DefineProperty<ZSettingEvents.SoundEnabled>(() => ZSettingEvents.SoundEnabled.Create(sound));
        listener.GetEventComp().Listen<ZSettingEvents.SoundEnabled>(e => got.Add("sound " + e.enabled));
        Assert.Equal("sound True", got[^1]);
        sound = false;
        sender.GetEventComp().NotifyProperty<ZSettingEvents.SoundEnabled>();
        Assert.Equal("sound False", got[^1]);

        Object.DestroyImmediate(listener.gameObject);
        int before = got.Count;
        sender.GetEventComp().Send(GameEvents.GameStart.Create());
        sender.GetEventComp().NotifyProperty<ZSettingEvents.SoundEnabled>();
        Assert.Equal(before, got.Count);
    }
}
