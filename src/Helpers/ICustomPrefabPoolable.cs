/*
 * An item of CustomPrefabPool: it names the prefab it came from and hears its spawn and despawn.
 */
using UnityEngine;

namespace Game.Helpers
{
    public interface ICustomPrefabPoolable
    {
        GameObject GetPrefab();
        void OnSpawn();
        void OnDespawn();
    }

    public interface ICustomPrefabPoolable<T>
    {
        GameObject GetPrefab();
        void OnSpawn(T param);
        void OnDespawn();
    }
}
