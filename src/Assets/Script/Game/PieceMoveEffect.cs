/*
 * Same flow as the straight move effect, but the path is a four-point curve that dips toward the
 * ground plane between the two ends. Start scales emission by effectTime, sets the particle colour
 * and tints any child trail. Update either waits out effectTime when there is no move time, or
 * follows the curve over moveTime. On arrival it stops and, with autoDestroy set, destroys itself
 * after effectTime.
 */
using UnityEngine;

public class PieceMoveEffect : BoardEffectBase
{
	private ParticleSystem ps;
	private Vector3[] bezierArgs;
	private bool end;
	private bool isExists;

	// Use this for initialization
	void Start()
	{
		isExists = true;
		// The inner points are `from` and `to` dropped to y = 0, so the path bends toward y = 0
		// between the ends.
		bezierArgs = new Vector3[] { from, new Vector3(from.x, 0, from.z), new Vector3(to.x, 0, to.z), to };
		ps = particleSystem;

		if(effectTime >= 0){
			ps.emissionRate = ps.emissionRate / effectTime;
			ps.startLifetime = effectTime;
		}

		ps.startColor = color;

		TrailRenderer tr = this.gameObject.GetComponentInChildren<TrailRenderer>();
		if(tr){
			tr.material.SetColor("_TintColor", color);
		}
		
		end = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		// 終了時は処理しない
		if ((moveTime <= 0.0f && !autoDestroy) || end)
		{
			return;
		}
		
		// 経過時間を更新
		time += Time.deltaTime;

		// With no positive move time the effect stays in place; it erases once time passes
		// effectTime, delayed by the particle lifetime.
		if(autoDestroy && moveTime <= 0.0f)
		{
			
			if(time > this.effectTime){
				end = true;
				Erase(-1);
			}
			return;
		}

		// 移動割合を作成
		float param = Mathf.Min(time / moveTime, 1.0f);

		// 移動座標値
		Vector3 moveValue;
		
		// ベジュエの値取得
		moveValue = MyMath.BezierCurve(param, ref bezierArgs);
		
		this.gameObject.transform.localPosition = moveValue;
		
		// 終了
		if(param == 1.0f)
		{
			end = true;
			if(autoDestroy){
				// Emission stops now, and the object stays for effectTime so the last particles
				// can fade out.
				Erase(effectTime);
			}
		}
	}


	public override void Erase(float time)
	{
		// Erase does nothing until Start has set isExists.
		if(this.isExists){

			if(time < 0 && ps != null){
				time = ps.startLifetime;
			}

			if(ps != null){
				ps.enableEmission = false;
			}

			GameObject.Destroy(this.gameObject, time);
		}
	}
}
