/*
 * Base for background effects: each prefab declares its type and load, and must remove itself when
 * Erase is called.
 */
using UnityEngine;

public abstract class BGEffectBase : MonoBehaviour {
    [SerializeField]
    BGEffect.Type _type;

    [SerializeField]
    int _load;

    public BGEffect.Type type
    {
        get { return _type; }
    }

    public int load
    {
        get { return _load; }
    }

    public abstract void Erase();
}
