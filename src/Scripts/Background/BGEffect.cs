/*
 * Creates and swaps the single background effect kept under this object. Setting the type property
 * instantiates the matching prefab as a child and tells the previous effect to Erase itself;
 * setting None only erases. If no type has been chosen two seconds after start, one is picked at
 * random from the prefabs with a load of at most loadThreshold.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class BGEffect : MonoBehaviour
{
    public enum Type
    {
        None,
        Classic,
        Cube,
        Spiral,
        Doughnut,
        Electro,
        Max,
    }

    [SerializeField]
    List<BGEffectBase> effectPrefabs;

    BGEffectBase currentBgEffect;

    /// <summary>
    /// Max means no type has been chosen yet, and Start checks for it after its delay.
    /// </summary>
    Type _type = Type.Max;
    public Type type
    {
        get { return _type; }
        set
        {
            // Assigning the value it already holds does not regenerate the effect.
            if (_type != value)
            {
                _type = value;
                Generate();
            }

        }
    }
    const int loadThreshold = 2;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(2.0f);
        // An effect created during the two-second wait is left as it is.
        if (currentBgEffect != null)
        {
            yield break;
        }

        if (type == Type.Max)
        {
            // Ordering by fresh GUIDs shuffles the candidates, so First takes a random one, and
            // assigning it through the property generates it.
            type = effectPrefabs
                .Where(ep => ep.load <= loadThreshold)
                .OrderBy(i => System.Guid.NewGuid()).First().type;
        }
        else
        {
            Generate();
        }
    }

    void Generate()
    {
        if (type == Type.None)
        {
            if (currentBgEffect != null)
            {
                currentBgEffect.Erase();
                currentBgEffect = null;

            }
            return;
        }

        var prefab = effectPrefabs.Where(ep => ep.type == type).First();
        if (prefab != null)
        {
            if (currentBgEffect != null)
            {
                currentBgEffect.Erase();
            }

            // The old effect is only told to Erase, and it removes itself on its own delay. The
            // new one is created at the origin and parented here.
            var effect = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as BGEffectBase;

            effect.transform.parent = transform;
            currentBgEffect = effect;
        }
    }
}
