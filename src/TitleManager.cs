/*
 * Runs the title screen. Start sets the language-specific images and the sound button, Update
 * pulses the bird image while isAction is set, and the handlers open panels or store links.
 * Toggling sound writes both Data.Instance and PlayerPrefs, then asks ProjectManager to mute or
 * unmute the music. Play turns the pulse off and slides to the select screen, and PreOpen turns it
 * back on when the title returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour {

	public GameObject	ProjectManager = null;

	public Image		ImageLogo = null;
	public Image		ImageBird = null;
	public GameObject	ImageLogo_ja = null;
	public GameObject	ButtonHowto_en = null;
	public GameObject	ButtonHowto_ja = null;
	public GameObject	ImageHowto_en = null;
	public GameObject	ImageHowto_ja = null;
	public GameObject	ButtonSoundOff = null;
	public GameObject	ButtonSoundOn = null;
	public GameObject	PanelHowto = null;
	public GameObject	PanelCompany = null;
	public GameObject	PanelLicense = null;

	private ProjectManager ProjectManagerScript = null;
	/// <summary>
	/// Starts true so the pulse runs from launch.
	/// </summary>
	private bool isAction = true;

	private void Awake(){
		ProjectManagerScript = this.ProjectManager.GetComponent<ProjectManager>();
	}

	private void Start(){

		var isEn = Data.Instance.isEn;

		ImageLogo_ja.SetActive(!isEn);

		ButtonHowto_en.SetActive(isEn);
		ButtonHowto_ja.SetActive(!isEn);
		ImageHowto_en.SetActive(isEn);
		ImageHowto_ja.SetActive(!isEn);

		UpdateButtonSound();

	}

	private void Update () {
		if(isAction){
			var scale = ImageBird.transform.localScale;
			var color = ImageBird.color;
			// Alpha falls 0.005 a frame from 0.8, so each pulse lasts about 160 frames. The scale
			// grows by about 0.16 over that time before both reset.
			if(color.a <= 0.0f){
				scale = new Vector3(1, 1, 1);
				color = new Color(1, 1, 1, 0.8f);
			}else{
				scale.x += 0.001f;
				scale.y += 0.001f;
				color.a -= 0.005f;
			}
			ImageBird.transform.localScale = scale;
			ImageBird.color = color;
		}
	}

	//UpdateButtonSound

	private void UpdateButtonSound(){
		var isSound = Data.Instance.isSound;
		// The Off button shows while sound is on, since that is the action it offers.
		ButtonSoundOff.SetActive(isSound);
		ButtonSoundOn.SetActive(!isSound);
	}

	public void PreOpen(){ //Preset
		isAction = true;
	}

	public void OnclickSound(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		var isSound = !Data.Instance.isSound;
		Data.Instance.isSound = isSound;
		PlayerPrefs.SetInt(Data.KEY_ISSOUND, isSound ? 1 : 0);
		UpdateButtonSound();
		ProjectManagerScript.MuteMusic();
	}

	public void OnClickPlay(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		ProjectManagerScript.MovePanel(Data.PANEL_SELECT);
		isAction = false;
	}

	public void OnClickHowto(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		PanelHowto.SetActive(true);
	}
	public void OnClickLicense(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		PanelLicense.SetActive(true);
	}
	public void OnClickClose(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		PanelHowto.SetActive(false);
		PanelLicense.SetActive(false);
	}

	public void OnClickCompany(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		Application.OpenURL("market://search?q=pub:Example%20Studio");
	}
	public void OnClickApp(int no = 0){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		// A value of 1 opens one store page; any other value, including the default 0, opens the
		// other.
		if(no == 1){
			Application.OpenURL("market://details?id=com.example.colorpuzzle");
		}else{
			Application.OpenURL("market://details?id=com.example.tilepuzzle");
		}
	}

}
