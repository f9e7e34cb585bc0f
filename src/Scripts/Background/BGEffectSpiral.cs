/*
 * Fades a child spiral generator in on start and out on Erase, then destroys itself 3.5 s later.
 * The generator must be the first child and must handle FadeIn and FadeOut.
 */
using UnityEngine;

public class BGEffectSpiral : BGEffectBase {
    GameObject spiralGeneratorObject;

    void Start()
    {
        spiralGeneratorObject = transform.GetChild(0).gameObject;
        spiralGeneratorObject.SendMessage("FadeIn");
    }

    public override void Erase()
    {
        Destroy(gameObject, 3.5f);
        spiralGeneratorObject.SendMessage("FadeOut");
    }
}
