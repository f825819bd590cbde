using UnityEngine;

public class GetTexture : MonoBehaviour {

	public GameObject circle;

	public Color32 CurrentCorol, CurrentCorol2;
	Color32[] colors;
	MeshRenderer mesh;
	Light circleLight;

	public int itemroad = 1;
	float timer;
	int picks;

	// Use this for initialization
	void Start ()
	{
		 // Color takes 0..1 floats, so each component above 1 clamps to 255 when converted to
		 // Color32; the 225 blue ends up as 255 too.
		 colors = new Color32[] { new Color (0, 0, 225), new Color (0, 255, 0), new Color (255, 0, 0), new Color (0, 255, 255), new Color (255, 0, 255), new Color (255, 255, 0) };
		CurrentCorol = colors [Random.Range (0, colors.Length)];
		CurrentCorol2 = colors [Random.Range (0, colors.Length)];
		mesh = gameObject.GetComponent<MeshRenderer>();
		circleLight = circle.GetComponent<Light>();
	}

	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		// picks counts the picks made, so a new target colour is chosen every two seconds; the first
		// pick happens on the first frame because picks starts at 0.
		if (timer / 2 >= picks)
		{
			CurrentCorol2 = colors [Random.Range (0, colors.Length)];
			itemroad++;
			picks++;
		}

		// Each channel steps by one per frame toward the target, so a full 0 to 255 swing takes
		// 255 frames regardless of frame rate.
		if (CurrentCorol.r != CurrentCorol2.r) 
		{
			if (CurrentCorol.r < CurrentCorol2.r) 
			{
				CurrentCorol.r++;
			}
			else if (CurrentCorol.r > CurrentCorol2.r) 
			{
				CurrentCorol.r--;
			}
		}

		if (CurrentCorol.g != CurrentCorol2.g) 
		{
			if (CurrentCorol.g < CurrentCorol2.g) 
			{
				CurrentCorol.g++;
			}
			else if (CurrentCorol.g > CurrentCorol2.g) 
			{
				CurrentCorol.g--;
			}
		}

		if (CurrentCorol.b != CurrentCorol2.b) 
		{
			if (CurrentCorol.b < CurrentCorol2.b) 
			{
				CurrentCorol.b++;
			}
			else if (CurrentCorol.b > CurrentCorol2.b) 
			{
				CurrentCorol.b--;
			}
		}

		// Reading materials gives this renderer its own material instances rather than the shared
		// one.
		mesh.materials[0].color = CurrentCorol;
		circleLight.color = CurrentCorol;


	}
}
