using UnityEngine;

public class hud_down : MonoBehaviour {

	public RectTransform MidRect;
	public RectTransform LeftRect;
	public RectTransform RightRect;

	public GameObject goMenu;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Not called here; it is likely called by name, such as from an animation event.
	/// </summary>
	void SetActiveFalse(){
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// The menu is activated before Play, because an inactive object's Animator cannot start the
	/// state.
	/// </summary>
	public void ShowMenu(){
		goMenu.SetActive(true);
		goMenu.GetComponent<Animator>().Play("Menu_Show");
		this.gameObject.SetActive(false);
	}
}
