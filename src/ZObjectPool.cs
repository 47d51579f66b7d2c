/*
 * Reuses freed objects in first-in first-out order and creates a new T only when the queue is
 * empty.
 */
using System.Collections.Generic;


public class ZObjectPool<T> where T : new()
{
	private readonly Queue<T> _pool = new Queue<T>();


	public T New()
	{
		return _pool.Count > 0 ? _pool.Dequeue() : new T();
	}


	public void Free(T obj)
	{
		_pool.Enqueue(obj);
	}


	public void Clear()
	{
		_pool.Clear();
	}
}
