/*
 * Plays background music, picking a random unlocked clip at start and again whenever playback
 * stops. The first clip is marked unlocked in PlayerPrefs so the picker has a valid entry.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class SoundController : MonoBehaviour 
{
	public List<AudioClip> list_audio = new List<AudioClip> ();

	private int currentTrackNumber;
	private bool isPause = false;
	private System.Random random = new System.Random();

	// Use this for initialization
	void Start () 
	{
		PlayerPrefs.SetInt(list_audio[0].name, 1);

		PlayRandomTrack();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!isPause)
		{
			// Checked every frame, so a new random track, possibly the same one, starts right
			// after the last ends.
			if (!audio.isPlaying) 
			{
				PlayRandomTrack();
			}
		}
	}

	int DoRandomNext(List<AudioClip> _list){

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

	void PlayRandomTrack()
	{
		audio.clip = list_audio[DoRandomNext(list_audio)];
		
		audio.Play ();
	}
}
