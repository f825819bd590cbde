using UnityEngine;

public class Starfield1 : MonoBehaviour {

	public Material starsMaterial;
    // smallStarsDistance gets updated in the script to show how far the stars have moved
	public float smallStarsDistance;
    // same as above
	public float mediumStarsDistance;
	/// <summary>
	/// These two distances are never read by this script.
	/// </summary>
	public float backgroundDistance = 10000f;
	public float bigStarsDistance = 1000f;

	Vector2 lastScreenSize = new Vector2();
		
	/// <summary>
	/// Static, so one write changes the scroll rate of every starfield instance.
	/// </summary>
	public static float speed = 0.005f;

    // This method automatically runs when your level starts. It initializes all
    // the star movements
	void Start () {
		
		// Initialize the distance of all the stars layers
		
		starsMaterial.SetTextureOffset("_SmallStars1", new Vector2(smallStarsDistance/0.5f, -0.5f));
		// These starting offsets use different formulas from LateUpdate, which overwrites them on
		// the first frame.
		starsMaterial.SetTextureOffset("_SmallStarsQ", new Vector2(smallStarsDistance/-2.5f, -0.5f));
		
		starsMaterial.SetTextureOffset("_MediumStars", new Vector2(-mediumStarsDistance-2.5f, -1.8f));
		starsMaterial.SetTextureOffset("_BigStars", new Vector2(-mediumStarsDistance+0.5f, -1.8f));
	}
	
    // FixedUpdate is used instead of Update so that the movement is smooth regardless of the FPS
	void FixedUpdate () {
  
		mediumStarsDistance += speed;
		// Distances wrap within -1.5 to 1.5; with speed 0.005 per fixed step, one full sweep of
		// 3.0 takes 600 steps.
		if (mediumStarsDistance >= 1.5)
			mediumStarsDistance = -1.5f;
		else if (mediumStarsDistance <= -1.5)
			mediumStarsDistance = 1.5f;

		// A negative speed scrolls backwards and wraps through the lower bound instead.
		smallStarsDistance += speed;
		if (smallStarsDistance >= 1.5)
			smallStarsDistance = -1.5f;
		else if (smallStarsDistance <= -1.5)
			smallStarsDistance = 1.5f;
	}
	
    // LateUpdate runs after all the other stuff has been run, so that changes in stuff from other functions are taken into account
	void LateUpdate () {

		// move textures by setting their offset
        starsMaterial.SetTextureOffset("_SmallStars1", new Vector2(-smallStarsDistance+0.5f, -0.5f));
        starsMaterial.SetTextureOffset("_SmallStarsQ", new Vector2(-smallStarsDistance-2.5f, -0.5f));
		
        // Medium and big stars share one distance and differ by a fixed offset of 3.0, keeping the
        // two layers locked together.
        starsMaterial.SetTextureOffset("_MediumStars", new Vector2(-mediumStarsDistance-2.5f, -1.8f));
        starsMaterial.SetTextureOffset("_BigStars", new Vector2(-mediumStarsDistance+0.5f, -1.8f));
	}

}
