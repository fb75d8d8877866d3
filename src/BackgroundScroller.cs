/*
 * Scrolls the background texture with the target by writing the material's main texture offset
 * every LateUpdate.
 */
using UnityEngine;

public class BackgroundScroller : MonoBehaviour {

	public Transform target;
	public float distanceFromCamera;
	private MeshRenderer mRenderer;
	private Material mRendererMat;
	private Vector2 backgroundUVOffset;

	void Start () {
		backgroundUVOffset = new Vector2 (0f, 0f);
		mRenderer = GetComponent<MeshRenderer> ();
		// Renderer.material gives this renderer its own material instance, so changing the offset
		// leaves the shared asset untouched.
		mRendererMat = mRenderer.material;
	}

	void LateUpdate(){
		backgroundUVOffset = mRendererMat.mainTextureOffset;
		// The offset is position divided by scale and by distanceFromCamera. With target x 20, own
		// x 0, scale 10 and distance 2, the offset is 1.
		float tempx = (target.position.x + transform.position.x) / transform.localScale.x / distanceFromCamera;
		float tempy = (target.position.y + transform.position.y) / transform.localScale.y / distanceFromCamera;

		backgroundUVOffset.x = tempx;
		backgroundUVOffset.y = tempy;
		mRendererMat.mainTextureOffset = backgroundUVOffset;
	}
}
