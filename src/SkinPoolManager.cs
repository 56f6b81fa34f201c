/*
 * Keeps one pool of twenty inactive head-model instances for each entry in
 * GameManager.Instance.skinsList, keyed by the skin's UUID, so objects are handed out and taken
 * back instead of instantiated. Awake sets the static Instance before building pools, because
 * ObjectPool.InitializePool parents each pool under Instance.poolParent. Spawn takes an object out
 * of the pool's passive dictionary, optionally parents, places and rotates it, then activates it.
 * Despawn reparents it under its pool, re-adds it and deactivates it. An unknown UUID or an empty
 * pool makes Spawn return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
public class SkinPoolManager : MonoBehaviour
{
     List<ObjectPool> pools;

     public static SkinPoolManager Instance;

     GameObject poolParent;

    void Awake()
    {
        // A second manager destroys its own GameObject and returns before building pools, so only
        // the first instance owns pools.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        poolParent=new GameObject("[HeadModelsPool]");

        pools=new List<ObjectPool>();
        // One pool per skin, in list order; GetObjectPool searches this list linearly by poolName.
        for (int i = 0; i < GameManager.Instance.skinsList.Count; i++)
        {
            pools.Add(new ObjectPool());
            pools[i].InitializePool(GameManager.Instance.skinsList[i]);
        }
    }
   
    public GameObject Spawn(string skinUUID,Transform parent=null)
    {
         // Null position and rotation leave the transform as Despawn or InitializePool left it.
         return Spawn(skinUUID, null, null, parent);
    }

    public GameObject Spawn(string skinUUID, Vector3? position, Quaternion? rotation,  Transform parent = null)
    {
       ObjectPool pool =GetObjectPool(skinUUID);

       if(pool==null)
       {
           return null;
       }

        GameObject temp=  pool.GetNextObject();

        if(temp==null)
        {
            return null;
        }

        // With a null parent the object stays under its pool's GameObject.
        if (parent != null)
        {
            temp.transform.SetParent(parent);
        }

        if (position!=null)
        {
            temp.transform.position = position.Value;
        }

        if (rotation!=null)
        {
            temp.transform.rotation = rotation.Value;
        }
       
        temp.SetActive(true);
        

        return temp;
    }

    public GameObject Spawn(string skinUUID,Vector3 minVector,Vector3 maxVector,Quaternion rotation)
    {
         float randomX, randomY, randomZ;

        // Float Random.Range includes both ends; min (0,0,0) and max (10,2,0) give x in 0 to 10, y
        // in 0 to 2 and z always 0.
        randomX=UnityEngine.Random.Range(minVector.x,maxVector.x);
        randomY=UnityEngine.Random.Range(minVector.y,maxVector.y);
        randomZ=UnityEngine.Random.Range(minVector.z,maxVector.z);

        Vector3 pos=new Vector3(randomX,randomY,randomZ);

        return Spawn(skinUUID,pos,rotation,null);
    }

    public void  Despawn(string skinUUID,GameObject obj)
    {
        ObjectPool pool=GetObjectPool(skinUUID);

        obj.transform.SetParent( pool.pool.transform);

        // Checking the instance ID first keeps a repeated Despawn of the same object from adding a
        // duplicate key.
        if(!pool.passiveObjectsDictionary.ContainsKey(obj.GetInstanceID()))
        {
             pool.passiveObjectsDictionary.Add(obj.GetInstanceID(),obj);
        }
       
        obj.SetActive(false);

    }

    public ObjectPool GetObjectPool(string skinUUID)
    {
        for(int i=0;i<pools.Count;i++)
        {
            if(pools[i].poolName.Equals(skinUUID))
            {
                return pools[i];
            }
        }

        return null;
    }
    [Serializable]
    public class ObjectPool
    {
        [HideInInspector]
         public Dictionary<int, GameObject> passiveObjectsDictionary;
         [HideInInspector]
         public GameObject pool;
         [HideInInspector]
        public string poolName;
        GameObject tempObject;

        public void InitializePool(SkinController skinController)
        {
            passiveObjectsDictionary =new  Dictionary<int, GameObject>();
            poolName=skinController.UUID;

            pool=new GameObject(string.Format("[{0}]",poolName));
            pool.transform.SetParent(SkinPoolManager.Instance.poolParent.transform);

            // Each pool is filled once with exactly twenty objects and nothing adds more, so a
            // twenty-first Spawn with no Despawn in between returns null.
            for (int i = 0; i < 20; i++)
            {
                GameObject temp= GameObject.Instantiate(skinController.headModel) ;  
                temp.SetActive(false);
                temp.transform.SetParent(pool.transform);

                passiveObjectsDictionary.Add(temp.GetInstanceID(),temp);
            }
        }

       public GameObject GetNextObject()
       {
           if(passiveObjectsDictionary.Count>0)
           {
              // Takes whichever entry the dictionary enumerates first, which is not promised to be
              // the oldest or newest despawned object.
              tempObject=passiveObjectsDictionary.Values.ElementAt(0);
              passiveObjectsDictionary.Remove(passiveObjectsDictionary.Keys.ElementAt(0));
             return tempObject;
           }
           else
           {
                Debug.LogError(string.Format("SkinPoolManager: {0} - passiveObjectsDictionary is empty.",poolName)); 
                return null;

           }
       }
    }
   
}
