/*
 * Spawns background lines through BoardEffect in two directions on alternating timers, and removes
 * itself five seconds after Erase.
 */
using UnityEngine;
using VelteVia;

public class BGEffectLine : BGEffectBase
{
    void Start()
    {
        InvokeRepeating("AddLine", 1, 2);
        // AddLine and AddLine2 alternate across six schedules with staggered first delays.
        InvokeRepeating("AddLine2", 4, 3.3f);
        InvokeRepeating("AddLine", 10, 5.4f);
        InvokeRepeating("AddLine2", 15, 7.5f);
        InvokeRepeating("AddLine", 20, 10.4f);
        InvokeRepeating("AddLine2", 28, 17.5f);
    }

    void AddLine()
    {
        var a = Random.Range(0f, 1f);
        var b = Random.Range(0.6f, 1.1f);
        var c = Random.Range(-1f, -1.5f);
        var d = Random.Range(00f, -1.5f);

        SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.BGLine, new Vector3(a, b, 0), new Vector3(c, d, 0), Utility.RandomColor(1), 2, 0.4f);
    }
    void AddLine2()
    {
        // These lines run from the upper left (c, d) to the lower right (a, b), for example from
        // (-0.3, 0.4) to (0.3, -0.4).
        var a = Random.Range(0.1f, 0.5f);
        var b = Random.Range(-0.2f, -0.5f);
        var c = Random.Range(-0.1f, -0.5f);
        var d = Random.Range(0.2f, 0.5f);

        SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.BGLine, new Vector3(c, d, 0), new Vector3(a, b, 0), Utility.RandomColor(1), 2, 0.4f);
    }

    public override void Erase()
    {
        CancelInvoke();
        Destroy(gameObject, 5);
    }
}
