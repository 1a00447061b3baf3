/*
 * Lets a slider set the camera's orthographic size, saved under a PlayerPrefs key, and fades the
 * slider's images out once showedTime seconds pass without use.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderController : MonoBehaviour {

	public Slider mainSlider;
	public Camera mainCamera;
	public Image[] images;
	public float showedTime = 15;

	/// <summary>
	/// Starting at -30 delays the first fade until 45 s have passed.
	/// </summary>
	private float time = -30;

	// Use this for initialization
	void Start () {
		// The listener is attached before the stored value is loaded, so loading a different value
		// also runs OnChangeValue.
		mainSlider.onValueChanged.AddListener(a => this.OnChangeValue());
		mainSlider.value = PlayerPrefs.GetFloat("OrctograficSize", 30);
		mainCamera.orthographicSize = mainSlider.value;
	}
	
	// Update is called once per frame
	void Update () {
		time += Time.deltaTime;
	}

	void OnGUI()
	{
		if (time > showedTime) {
			for (int i = 0; i < images.Length; i++) {
				Image image = images[i];
				// Each OnGUI call lowers alpha by 0.3 times the frame time.
				image.color = image.color + new Color(0, 0, 0, -0.3f * Time.deltaTime);
			}
		}
	}

	public void ShowSlider()
	{
		time = 0;
		for (int i = 0; i < images.Length; i++) {
			images [i].color = new Color (images [i].color.r, images [i].color.g, images [i].color.b, 1);
		}
	}

	public void OnChangeValue()
	{
		time = 0;
		mainCamera.orthographicSize = mainSlider.value;
		PlayerPrefs.SetFloat("OrctograficSize", mainSlider.value);
	}
}
