// Stand-in for Core GameKit's PoolBoss (DarkTonic.CoreGameKit): one pool a prefab. Spawn reuses a
// despawned copy of the prefab or instantiates a new one, places it and activates it; Despawn
// deactivates it, which puts it back in its pool.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.CoreGameKit
{
    public static class PoolBoss
    {
        internal static Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();

        public static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            if (!pools.TryGetValue(prefab, out List<Transform> pool))
            {
                pool = new List<Transform>();
                pools[prefab] = pool;
            }
            Transform spawned = pool.Find(t => !t.gameObject.activeSelf);
            if (spawned == null)
            {
                spawned = Object.Instantiate(prefab);
                pool.Add(spawned);
            }
            spawned.position = position;
            spawned.rotation = rotation;
            spawned.gameObject.SetActive(true);
            return spawned;
        }

        public static void Despawn(Transform transToDespawn, bool fireEvents = true)
        {
            transToDespawn.gameObject.SetActive(false);
        }
    }
}
