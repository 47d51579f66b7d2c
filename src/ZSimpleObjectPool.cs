/*
 * Reuses inactive GameObjects from one prefab. GetObject pops the most recently returned instance
 * or makes a new one tagged with a PooledObject that points back to this pool. ReturnObject parks
 * the object under the pool's parent, inactive, but only if the tag names this pool. Any other
 * object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZSimpleObjectPool
{
    public GameObject prefab;
    Transform m_Parent;
    Stack<GameObject> inactiveInstances = new Stack<GameObject>();

    public ZSimpleObjectPool(Transform parent, GameObject thePrefab)
    {
        m_Parent = parent;
        prefab = thePrefab;
    }

    public GameObject GetObject()
    {
        GameObject spawnedGameObject;
        if (inactiveInstances.Count > 0)
        {
            spawnedGameObject = inactiveInstances.Pop();
        }
        else
        {
            spawnedGameObject = (GameObject)GameObject.Instantiate(prefab);

            // The marker is how ReturnObject tells its own instances from foreign ones.
            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }

        // Spawned objects start at the scene root, so callers must reparent them.
        spawnedGameObject.transform.SetParent(null);
        spawnedGameObject.SetActive(true);
        return spawnedGameObject;
    }

    public void ReturnObject(GameObject toReturn)
    {
        if (toReturn == null)
        {
            return;
        }
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();
        // Objects without the marker, or from another pool, fail here and are destroyed.
        if (pooledObject != null && pooledObject.pool == this)
        {
            toReturn.transform.SetParent(m_Parent);
            toReturn.SetActive(false);

            inactiveInstances.Push(toReturn);
        }

        else
        {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            GameObject.Destroy(toReturn);
        }
    }
}

public class PooledObject : MonoBehaviour
{
    public ZSimpleObjectPool pool;
}
