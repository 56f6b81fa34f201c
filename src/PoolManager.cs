/*
 * Named pools of prefab copies (body parts, snakes, UI items, particles), built in Awake from the
 * pools list. Spawn takes a passive copy (instantiating a new one when the pool is empty),
 * parents it, places and rotates it and only then activates it; Despawn deactivates the object
 * and puts it back under its pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Spawn and Despawn take a pool name that must match a poolName in pools. An unknown name makes
/// GetObjectPool return null, and the call then throws.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public List<ObjectPool> pools;

    public static PoolManager Instance;

    GameObject poolParent;

    void Awake()
    {
        // The first PoolManager stays. A later one destroys its own GameObject before building any
        // pools.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Root object for all pool containers, so passive copies sit in one place in the
        // hierarchy.
        poolParent = new GameObject("[Pools]");

        for (int i = 0; i < pools.Count; i++)
        {
            pools[i].InitializePool(poolParent.transform);
        }
    }

    public GameObject Spawn(string poolName, Transform parent = null)
    {
        return Spawn(poolName, null, null, parent);
    }

    public GameObject Spawn(string poolName, Vector3? position, Quaternion? rotation, Transform parent = null)
    {
        GameObject temp = GetObjectPool(poolName).GetNextObject();

        if (parent != null)
        {
            // Passing false keeps the copy's local position, rotation and scale under the new
            // parent; any position or rotation given below then overrides them in world space.
            temp.transform.SetParent(parent, false);
        }

        if (position != null)
        {
            temp.transform.position = position.Value;
        }

        if (rotation != null)
        {
            temp.transform.rotation = rotation.Value;
        }

        // Activated last so the object's OnEnable sees its final parent and placement.
        temp.SetActive(true);

        return temp;
    }

    public void Despawn(string poolName, GameObject obj)
    {
        ObjectPool pool = GetObjectPool(poolName);

        obj.SetActive(false);
        obj.transform.SetParent(pool.pool.transform, false);

        // This check stops a second Despawn of the same object from throwing on a duplicate key.
        if (!pool.passiveObjectsDictionary.ContainsKey(obj.GetInstanceID()))
        {
            pool.passiveObjectsDictionary.Add(obj.GetInstanceID(), obj);
        }
    }

    public ObjectPool GetObjectPool(string poolName)
    {
        // A linear search: with duplicate names, the first pool in the list wins.
        for (int i = 0; i < pools.Count; i++)
        {
            if (pools[i].poolName == poolName)
            {
                return pools[i];
            }
        }

        return null;
    }

    [Serializable]
    public class ObjectPool
    {
        public string poolName;
        public GameObject prefab;
        /// <summary>
        /// Number of copies made up front. With 0 the pool starts empty and each Spawn instantiates
        /// a new copy until objects are despawned.
        /// </summary>
        public int size;

        /// <summary>
        /// Passive copies keyed by instance ID, which lets Despawn test whether an object is
        /// already back in the pool.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, GameObject> passiveObjectsDictionary;
        [HideInInspector]
        public GameObject pool;

        public void InitializePool(Transform poolParent)
        {
            passiveObjectsDictionary = new Dictionary<int, GameObject>();

            pool = new GameObject(string.Format("[{0}]", poolName));
            pool.transform.SetParent(poolParent);

            for (int i = 0; i < size; i++)
            {
                GameObject temp = CreateObject();
                passiveObjectsDictionary.Add(temp.GetInstanceID(), temp);
            }
        }

        public GameObject GetNextObject()
        {
            if (passiveObjectsDictionary.Count > 0)
            {
                // Takes whichever key the dictionary yields first; no order among passive copies
                // is kept.
                int key = passiveObjectsDictionary.Keys.First();
                GameObject temp = passiveObjectsDictionary[key];
                passiveObjectsDictionary.Remove(key);
                return temp;
            }

            // The pool grows when it is empty. The new copy joins the dictionary only when it is
            // despawned.
            return CreateObject();
        }

        GameObject CreateObject()
        {
            // Made inactive right away and kept under the pool container until Spawn activates it.
            GameObject temp = GameObject.Instantiate(prefab);
            temp.SetActive(false);
            temp.transform.SetParent(pool.transform, false);
            return temp;
        }
    }
}
