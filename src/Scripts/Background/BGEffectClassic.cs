/*
 * Spawns random background lines through BoardEffect on six overlapping timers until it is erased.
 */
using UnityEngine;
using VelteVia;

public class BGEffectClassic : BGEffectBase
{
    /// <summary>
    /// Six schedules of the same method, with first delays from 1 to 28 s and unrelated periods,
    /// keep the line rate irregular.
    /// </summary>
    void Start()
    {
        InvokeRepeating("AddLine", 1, 2);
        InvokeRepeating("AddLine", 4, 3.3f);
        InvokeRepeating("AddLine", 10, 5.4f);
        InvokeRepeating("AddLine", 15, 7.5f);
        InvokeRepeating("AddLine", 20, 10.4f);
        InvokeRepeating("AddLine", 28, 17.5f);
    }

    void AddLine()
    {
        var a = Random.Range(0f, 1f);
        var b = Random.Range(0.6f, 1.1f);
        var c = Random.Range(-1f, -1.5f);
        var d = Random.Range(00f, -1.5f);

        SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.BGLine, new Vector3(a, b, 0), new Vector3(c, d, 0), Utility.RandomColor(1), 2, 0.4f);
    }

    public override void Erase()
    {
        // Stopping emission lets live particles finish, and the object goes 5 s later.
        CancelInvoke();
        GetComponentInChildren<ParticleSystem>().enableEmission = false;
        Destroy(gameObject, 5);
    }
}
