/*
 * Scales a map background to the camera's full width and places it vertically from a position
 * factor.
 */
using UnityEngine;

using DG.Tweening;

public class MapEpisodesBG : MonoBehaviour {

	public Vector3 realPosition;

	public float sizey = 65;

	public SpriteRenderer[] spritesList;

	void Start ()
	{
	}
	

	public void Resize(){
		transform.localScale = new Vector3(1, 1, 1);
		float spriteWidth = 10.24f;
		
		float height = Camera.main.orthographicSize * 2.0f;
		// World width is height times the aspect ratio; orthographic size 5 on a 1080x1920 screen
		// gives 10 by 5.625, so the scale is 5.625/10.24 ≈ 0.55 on both axes.
		float width = height / Screen.height * Screen.width;
		
		Vector3 scale = transform.localScale;
		scale.x = width / spriteWidth; scale.y = width / spriteWidth;
		transform.localScale = scale;
	}

	public void SetPosition(float position){

		realPosition = transform.position;
		// Measured up from the screen's bottom edge in world space, in steps of the scaled sizey
		// minus 8.
		realPosition.y = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y - (sizey * transform.localScale.y - 8) * position;
		transform.position = realPosition;

	}
}
