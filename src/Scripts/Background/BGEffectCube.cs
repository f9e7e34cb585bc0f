/*
 * Spawns ring effects through BoardEffect whose two endpoints travel around an ellipse over time,
 * faster once the second timer starts at 15 s.
 */
using UnityEngine;
using VelteVia;

public class BGEffectCube : BGEffectBase
{
    void Start()
    {
        InvokeRepeating("AddLine", 1, 1);
        InvokeRepeating("AddLine", 15, 2.5f);
    }

    void AddLine()
    {
        var scale = 0.35f;
        var lw = Random.Range(0.1f, 0.2f);

        var randomCenter = new Vector3(Random.Range(-0.025f, 0.025f), Random.Range(-0.025f, 0.025f), 0) * scale;
        // Both points lie on an ellipse 1.4 times wider than tall, one radian apart. At Time.time
        // 0 they are about (0, 0.35) and (0.41, 0.19), before the shared jitter is added.
        var shape = new Vector3(Mathf.Sin(Time.time) * 1.4f, Mathf.Cos(Time.time), 0) * scale + randomCenter;
        var shape2 = new Vector3(Mathf.Sin(Time.time + 1.0f) * 1.4f, Mathf.Cos(Time.time + 1.0f), 0) * scale + randomCenter;
        SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.BGRing, shape, shape2, 1, 1, true, new Vector3(0.2f,0.2f), Utility.RandomColor(1), lw);
    }

    public override void Erase()
    {
        CancelInvoke();
        GetComponentInChildren<ParticleSystem>().enableEmission = false;
        Destroy(gameObject, 5);
    }
}
