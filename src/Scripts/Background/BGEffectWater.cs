/*
 * Background effect with no behaviour of its own. Erase destroys it after five seconds.
 */
using UnityEngine;

public class BGEffectWater : BGEffectBase {
    void Start()
    {
    }

    public override void Erase()
    {
        Destroy(gameObject, 5);
    }
}
