/*
 * Toggles a light and a material between a lit white state and a dark black state, flipping on
 * each SwitchTurner call and starting lit.
 */
using UnityEngine;

using UnityEngine.UI;

public class LightTurner : MonoBehaviour {

	private const string TURNOFF = "TurnOff"; 
	private const string TURNON = "TurnOn"; 

	public Light lightLeftWall;
	public Material material;
	/// <summary>
	/// Static, so every LightTurner instance reads and writes one shared on/off state.
	/// </summary>
	public static bool IsTurnOn = false;
	public string ButtonName = TURNOFF;

	public Toggle toggle;

	void Start () 
	{
		IsTurnOn = true;
		TurnOn();
	}

	public void SwitchTurner()
	{
		if(IsTurnOn)
		{
			TurnOff();
		}
		else
		{
			TurnOn();
		}
	}

	void TurnOn()
	{
		material.color = Color.white;
		IsTurnOn = true;
		ButtonName = TURNON;
		lightLeftWall.enabled = true;
	}

	void TurnOff()
	{
		material.color = Color.black;
		IsTurnOn = false;
		ButtonName = TURNOFF;
		lightLeftWall.enabled = false;
	}
}
