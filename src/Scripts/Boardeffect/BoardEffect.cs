/*
 * Spawns board effects from a list of prefabs keyed by Type, and keeps a registry so callers can
 * erase them later. Set converts both positions with Utility.NGUIWorldToWorld, instantiates the
 * first prefab of the requested type at from as a child, passes it its parameters and returns a
 * new id. The Erase methods find registered effects by id or by type and call each one's own
 * Erase. Entries whose objects are gone are pruned whenever an Erase runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelteVia;

public class BoardEffect : SingletonMonoBehaviour<BoardEffect>
{
	public enum Type{
		PieceMove,
		PieceMoveAce,
		PieceOutline,
		PiecesArea,
		BGLine,
		RectEffect,
		PieceComplementOutline,
		AceEffect,
		PieceMove2,
		BGRect,
		BGRing,
		Max,
	}
    
	[System.Serializable]
	class EffectSet{
		[SerializeField]
		public Type type;
		[SerializeField]
		public BoardEffectBase effect;
	}

    class EffectData : EffectSet
    {
        public int id { get; private set; }

        public EffectData(Type t, BoardEffectBase e, int i)
        {
            type = t;
            effect = e;
            id = i;
        }
    }

	[SerializeField]
	List<EffectSet> effectPrefabs;

	List<EffectData> effects = new List<EffectData>();

    /// <summary>
    /// The current value is the id of the newest effect, so the first id is 1 and ids never repeat
    /// within this instance.
    /// </summary>
    int generateEffectCount;

    /// <summary>
    /// Returns -1 when no prefab has the requested type. A missing scale becomes one and a missing
    /// color becomes white.
    /// </summary>
    public int Set(Type type, Vector3 from, Vector3 to, float moveTime = 1, float effectTime = 1, bool autoDestroy = true,
		Vector3? scale = null, Color? color = null, float lineWidth = 0, bool tmp = false, float delay = 0)
    {
		autoDestroy |= tmp; // a temporary effect goes by itself after its time
        from = Utility.NGUIWorldToWorld(from);
        to = Utility.NGUIWorldToWorld(to);
		if(scale == null)
		{
			scale = Vector3.one;
		}
		foreach(var e in effectPrefabs)
		{
			if(type == e.type)
			{
				var effect = GameObject.Instantiate(e.effect, from, Quaternion.identity) as BoardEffectBase;
				effect.transform.parent = transform;
				generateEffectCount++;

				effect.Set(from, to, moveTime, effectTime, autoDestroy, scale.Value, color == null ? Color.white : color.Value,lineWidth);
				// A delayed effect is configured now but stays inactive until ShowLater turns it
				// on.
				if (delay > 0) {
					effect.gameObject.SetActive(false);
					StartCoroutine(ShowLater(effect.gameObject, delay));
				}

				effects.Add(new EffectData(type, effect, generateEffectCount));
				return generateEffectCount;
			}
		}
        return -1;
	}

	/// <summary>
	/// Moving effect with a colour. It is always auto-destroyed, with default scale and a line
	/// width of 0.
	/// </summary>
	public int Set(Type type, Vector3 from, Vector3 to, Color color, float moveTime = 1, float effectTime = 1){
        return Set(type, from, to, moveTime, effectTime, true, null, color, 0);
	}

	/// <summary>
	/// Stationary effect: both ends are pos and moveTime is 0.
	/// </summary>
	public int Set(Type type, Vector3 pos, float effectTime = 1, bool autoDestroy = false,
		Vector3? scale = null, Color? color = null, float lineWidth = 0, bool tmp = false, float delay = 0){
		return Set(type, pos, pos, 0, effectTime, autoDestroy, scale, color, lineWidth, tmp, delay);
	}

	IEnumerator ShowLater(GameObject effect, float delay) {
		yield return new WaitForSeconds(delay);
		// Skipped if the effect was destroyed during the wait.
		if (effect) effect.SetActive(true);
	}

    public void Erase(int id, float time = -1)
    {
        // Erasing by id waits one frame, and the result of the lookup is dropped.
        StartCoroutine(__Erase(id, time));
    }

    IEnumerator __Erase(int id, float time = -1)
    {
        yield return null;
        _Erase(id, time);
    }

	public bool _Erase(int id, float time = -1){
        // Drops entries whose effect object is gone. Entries for effects that were erased but
        // still exist stay until their objects are destroyed.
        effects.RemoveAll(e => e.effect == null);

       var eff = effects.Where(e => e.id == id);
        if (eff.Count() == 0)
            return false;
        foreach(var e in eff)
     		e.effect.Erase(time); 

		return true;
    }
    
	/// <summary>
	/// Runs at once, unlike erasing by id, and erases every live effect of that type.
	/// </summary>
	public bool Erase(Type type, float time = -1){
        effects.RemoveAll(e => e.effect == null);
        var eff = effects.Where(e => e.type == type);
        if (eff.Count() == 0)
            return false;
        foreach(var e in eff)
     		e.effect.Erase(time); 

		return true;
	}

	void Start () {
        
	}
    
    void Test()
    {
        // Integer Random.Range excludes its maximum, so the positions fall between -5 and 4.
        var tw = Random.Range(-5, 5);
        var fr = tw + Random.Range(-1, 1);
        var fr2 = Random.Range(-5, 5);
        var to = Random.Range(-5, 5);
        SingletonMonoBehaviour<BoardEffect>.Instance.Set(Type.PieceMove, new Vector3(fr2, tw, 0), new Vector3(to, fr));
        SingletonMonoBehaviour<BoardEffect>.Instance.Set(Type.PieceMove, new Vector3(1, 1, 0), new Vector3(1, 1, 0), 0, 1);
    }
}
