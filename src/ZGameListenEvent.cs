/// <summary>
/// Pooled request sent to observers of T when a listener subscribes, carrying that listener so they
/// reply to it alone.
/// </summary>
internal class ZGameListenEvent : ZGameEvent
{
    public ZEventListener listener;
}

internal class ZGameListenEvent<T> : ZGameListenEvent where T : ZGameEvent
{
    public static ZGameListenEvent<T> Create(ZEventListener listener)
    {
        ZGameListenEvent<T> evt = ZEventObjectPool.Instance.GetNew<ZGameListenEvent<T>>();
        evt.listener = listener;
        return evt;
    }
}
