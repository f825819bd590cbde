/*
 * Speeds up the ball's animation in free mode and assigns room textures. Start marks each list's
 * first texture as unlocked in PlayerPrefs and caches the floor objects. RefreshRoom then gives
 * the ball, walls, stars and floor a random unlocked texture through DoRandomNext.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class Move : MonoBehaviour {

	public bool A;
	public Animator anim;
	private Touch touch;

	int count;
	AdmobVNTIS_Interstitial interstitial;


	public Animator Menu;
	private bool active_menu;


	public List<Texture> list_ballTextures = new List<Texture> ();
	public List<Texture> list_wallsTextures = new List<Texture> ();
	public List<Texture> list_floorTextures = new List<Texture> ();
	public List<Texture> list_starsTextures = new List<Texture> ();

	public Material starsMaterial;

	private int counterWallsTexture = 0;
	private int counterFloorTexture = 0;
	private GameObject goFloorUp;
	private GameObject goFloorDown;

	private int counterStarsTexture = 0;

	private System.Random random = new System.Random();


	void Start () 
	{

		interstitial = GameObject.Find ("AdmobVNTISInterstitialObject").GetComponent<AdmobVNTIS_Interstitial> ();

		anim = this.gameObject.GetComponent<Animator>();

		// Storing 1 under each list's first texture name makes index 0 count as unlocked, so each
		// list must be non-empty.
		PlayerPrefs.SetInt(list_ballTextures[0].name, 1);
		PlayerPrefs.SetInt(list_wallsTextures[0].name, 1);
		PlayerPrefs.SetInt(list_starsTextures[0].name, 1);
		PlayerPrefs.SetInt(list_floorTextures[0].name, 1);

		goFloorUp = GameObject.Find("Top");
		goFloorDown = GameObject.Find("Floor");

	}
	
	// Update is called once per frame
	void Update () 
	{
	
		// In free mode the animation plays four times faster while the primary mouse button is
		// held.
		if (DanceController.gameType == "free")
		{
			if(Input.GetMouseButton(0))
			{
				anim.speed = 4;
			}
			else
			{
				anim.speed =1;
			}
		}
		

	}


	public void RefreshRoom(){
		NextBallTexture();
		NextWallsTexture();
		RandomStarsTexture();
		NextFloorTexture();
	}

	int DoRandomNext(List<Texture> _list){

		// Shuffles indices by sorting on random keys, then returns the first whose texture name is
		// stored as 1. For example, with three textures and only index 0 unlocked, it returns 0,
		// and it also returns 0 when none are unlocked.
		int[] numbers = Enumerable.Range(0, _list.Count).OrderBy(n => random.Next()).ToArray();

		foreach(int i in numbers)
		{
			if(PlayerPrefs.GetInt(_list[i].name) == 1)
			{
				return i;
			}
		}

		return 0;
	}

	public void NextBallTexture()
	{
		gameObject.GetComponent<Renderer>().material.mainTexture = list_ballTextures[DoRandomNext(list_ballTextures)];
	}

	public void NextWallsTexture()
	{
		starsMaterial.SetTexture("_Background", list_wallsTextures[DoRandomNext(list_wallsTextures)]);
	}

	public void RandomStarsTexture()
	{
		// There are two separate draws: medium and big stars share one texture, and both
		// small-star layers share another, which may be the same.
		int rand = DoRandomNext(list_starsTextures);

		starsMaterial.SetTexture("_MediumStars", list_starsTextures[rand]);
		starsMaterial.SetTexture("_BigStars", list_starsTextures[rand]);

		rand = DoRandomNext(list_starsTextures);

		starsMaterial.SetTexture("_SmallStars1", list_starsTextures[rand]);
		starsMaterial.SetTexture("_SmallStarsQ", list_starsTextures[rand]);
	}

	public void NextFloorTexture()
	{
		int rand = DoRandomNext(list_floorTextures);
		goFloorUp.GetComponent<Renderer>().material.mainTexture = list_floorTextures[rand];
		goFloorDown.GetComponent<Renderer>().material.mainTexture = list_floorTextures[rand];
	}
}
