/*
 * Shows a doubling-dice value either as a flat textured plane or, while rolling, as a 3D model
 * that iTween turns to the face for that value. Start hides the model, grabs the plane's material
 * and shows the face for 64 through the fallback branch. Roll swaps to the model, sets the plane's
 * face ahead of time and then swaps back after part of the roll. planeMaterial is only assigned in
 * Start, so SetNumber and Roll need Start to have run first.
 */
using UnityEngine;

public class DoublingDiceEffect : MonoBehaviour {
    [SerializeField]
    GameObject modelGameObject;
    [SerializeField]
    Transform planeTransform;
    [SerializeField]
    MeshRenderer modelMesh;
    [SerializeField]
    MeshRenderer planeMesh;
    /// <summary>
    /// Per-renderer material taken in Start; SetPlaneTransform writes its texture offset, so it
    /// must be set before any face change.
    /// </summary>
    Material planeMaterial;

    /// <summary>
    /// ダイスの回転
    /// </summary>
    Vector3 rotateVector(int num){
        // Each value maps to a fixed Euler target for the model. Any value not listed, such as 64
        // or 1, takes the last branch.
        if (num == 2) {
            return new Vector3 (0, 180, 0);
        } else if (num == 4) {
            return new Vector3 (0, 0, -90);
        } else if (num == 8) {
            return new Vector3 (90, 90, 180);
        } else if (num == 16) {
            return new Vector3 (90, 90, 0);
        } else if (num == 32) {
            return new Vector3 (0, 90, 90);
        } else {
            return new Vector3 (0, 270, 90);
        }
    }

	public void SetNumber(int num)
	{
		SetPlaneTransform (num);
	}

    /// <summary>
    /// Planeの回転
    /// </summary>
    void SetPlaneTransform(int num){
        // This rotation serves the first five faces. Offsets pick a texture cell: 2, 4 and 8 use V
        // 0.5, while 16, 32 and the fallback use V 0, with U stepping 0.25.
        Quaternion rotation = Quaternion.Euler(new Vector3(90, 90,-90));
        Vector2 offset = Vector2.zero;
        if (num == 2) {
            offset = new Vector2(0, 0.5f);
        } else if (num == 4) {
            offset = new Vector2(0.25f, 0.5f);
        } else if (num == 8) {
            offset = new Vector2(0.5f, 0.5f);
        } else if (num == 16) {
            offset = new Vector2(0f, 0f);
        } else if (num == 32) {
            offset = new Vector2(0.25f, 0f);
        } else {
            // The fallback face, for example 64, also needs a different plane rotation, not just a
            // different offset.
            rotation = Quaternion.Euler(new Vector3(0, 90, -90));
            offset = new Vector2(0.5f, 0f);
        }

        planeTransform.localRotation = rotation;
        planeMaterial.SetTextureOffset ("_MainTex", offset);
    }

	// Use this for initialization
	void Start () {
        modelMesh.enabled = false;
        planeMesh.enabled = true;
        // Reading .material gives this renderer its own copy, so offset changes stay on this
        // plane.
        planeMaterial = planeMesh.material;

        SetPlaneTransform(64);
	}
	
    public void Roll(int num, float time)
    {
        modelMesh.enabled = true;
        planeMesh.enabled = false;

        SetPlaneTransform(num);

        iTween.RotateTo(modelGameObject, rotateVector(num), time);
		// The plane comes back at 40% of the roll time, for example 0.4 s of a 1 s roll, while the
		// tween is still running.
		Invoke ("OnRollComplete", time * 0.4f);
    }

    void OnRollComplete()
    {
        modelMesh.enabled = false;
        planeMesh.enabled = true;
    }

    void OnClick()
    {
    }
}
