/*
 * Holds the parameters BoardEffect passes to every board effect. Set copies them and zeroes the
 * elapsed time, and each subclass decides how Erase ends it.
 */
using UnityEngine;

public abstract class BoardEffectBase : MonoBehaviour {
	protected Vector3 from;
	protected Vector3 to;
    protected float moveTime;
    protected float effectTime;
	protected float time;
	protected bool autoDestroy;
	protected Color color;
	protected Vector3 scale;
    protected float lineWidth;

	public void Set(Vector3 from, Vector3 to, float moveTime, float effectTime
		, bool autoDestroy, Vector3 scale, Color color, float lineWidth)
	{
		this.from = from;
		this.to = to;
        this.moveTime = moveTime;
        this.effectTime = effectTime;
		this.autoDestroy = autoDestroy;
		time = 0f;
		this.scale = scale;
		this.color = color;
        this.lineWidth = lineWidth;
	}

	/// <summary>
	/// BoardEffect passes -1 when its caller gave no time.
	/// </summary>
	public abstract void Erase(float time = 0);
}
