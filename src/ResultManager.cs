/*
 * Drives the result screen that ProjectManager slides in after a level. PreOpen runs before the
 * slide: it reads the score and level from Data.Instance to show the cleared or failed state, the
 * best badge and whether Next is usable, and it stores isClear. Open runs after the slide and
 * reuses isClear to pick the sound and animations, or plays the ending when every level has a best
 * score. Input stays off until Open or the ending coroutine turns it back on. The button handlers
 * route back to Game or Select through MovePanel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ResultManager : MonoBehaviour {

	public GameObject	ProjectManager = null;

	public GameObject	EventSystem = null;

	public GameObject	ImageResult_en = null;
	public GameObject	ImageResult_ja = null;
	public Text			TextLevel = null;
	public Text			TextScore = null;

	public Button		ButtonRestart = null;

	public GameObject	ImageBest = null;

	public Button		ButtonNext_en = null;
	public Button		ButtonNext_ja = null;
	public Button		ButtonSelect_en = null;
	public Button		ButtonSelect_ja = null;

	public GameObject	ImageCleared = null;
	public GameObject	ImageFailed = null;

	public GameObject	PanelEnding = null;
	public Image		ImageThankyou = null;
	public Image		ImageLogo = null;
	public Button		ButtonApp = null;
	public Text			TextApp	 = null;
	public Button		ButtonClose = null;
	public Image		ImageApp1 = null;
	public Image		ImageApp2 = null;
	public ParticleSystem Particle1 = null;
	public ParticleSystem Particle2 = null;

	private ProjectManager	ProjectManagerScript	= null;
	/// <summary>
	/// Set by PreOpen and read by Open, so PreOpen must run first.
	/// </summary>
	private bool isClear = false;

	private void Awake(){

		ProjectManagerScript = this.ProjectManager.GetComponent<ProjectManager>();

	}

	private void Start(){

		var isEn = Data.Instance.isEn;

		ImageResult_en.SetActive(isEn);
		ImageResult_ja.SetActive(!isEn);

		ButtonNext_en.gameObject.SetActive(isEn);
		ButtonNext_ja.gameObject.SetActive(!isEn);

		ButtonSelect_en.gameObject.SetActive(isEn);
		ButtonSelect_ja.gameObject.SetActive(!isEn);

	}

	private void Update () {

	}

	/// <summary>
	/// Six frames up by 2 and four frames down by 3 both total 12, so the score ends where it
	/// started.
	/// </summary>
	private IEnumerator CoroutineScoreJump(){
		for(var i = 0; i < 6; i++){
			var vec = TextScore.transform.localPosition;
			vec.y += 2;
			TextScore.transform.localPosition = vec;
			yield return 0;
		}
		for(var i = 0; i < 4; i++){
			var vec = TextScore.transform.localPosition;
			vec.y -= 3;
			TextScore.transform.localPosition = vec;
			yield return 0;
		}
	}

	private IEnumerator CoroutineEnding(){

		var image = PanelEnding.GetComponent<Image>();
		var imageColor = image.color;
		var logoColor = ImageLogo.color;

		// Over 400 frames the panel alpha rises from 0.1 to about 0.98 and the logo from 0 to 1.0;
		// the thank-you image shares the logo's colour.
		for(var i = 0; i < 400; i++){
			imageColor.a += 0.0022f;
			logoColor.a += 0.0025f;
			image.color = imageColor;
			ImageLogo.color = logoColor;
			ImageThankyou.color = logoColor;
			yield return 0;
		}
		ButtonApp.gameObject.SetActive(true);
		TextApp.gameObject.SetActive(true);
		ButtonClose.gameObject.SetActive(true);
		// Input returns only after the buttons appear and a half-second pause has passed.
		yield return new WaitForSeconds(0.5f);
		Data.Instance.isBackKey = true;
		EventSystem.SetActive(true);
	}

	private IEnumerator CoroutineParticle(){
		Particle1.Play();
		yield return new WaitForSeconds(0.2f);
		Particle2.Play();
	}

	public void PreOpen(){

		var level = Data.Instance.level;
		// A score of zero means the level failed, and Restart is offered only in that case.
		isClear = Data.Instance.score > 0;

		TextLevel.text = (level + 1).ToString();
		ImageCleared.SetActive(isClear);
		ImageFailed.SetActive(!isClear);
		ButtonRestart.gameObject.SetActive(!isClear);

		TextScore.gameObject.SetActive(isClear);
		TextScore.text = string.Format("{0:#,0}", Data.Instance.score);
		// A score equal to the stored best, including a tie with an earlier best, shows the badge.
		ImageBest.SetActive(isClear && (Data.Instance.score == Data.Instance.bestScore));

		//Unlock Next

		var unlock = true;

		// The last level of a page, such as 19 or 39, lets the player move on only once all 20
		// levels on that page are cleared; the last level of all has no next one.
		if(((Data.Instance.level + 1) % Data.VIEW) == 0){
			// top is the page's first level; with a page of 20, level 39 gives 20.
			var top = (level / Data.VIEW) * Data.VIEW;
			unlock = ProjectManagerScript.GetClearCount(top) >= Data.VIEW && level + 1 < Data.QUESTION;
		}
		ButtonNext_en.interactable = unlock;
		ButtonNext_ja.interactable = unlock;

		//Ending

		var index = Random.Range(0, 2);
		// The int overload of Random.Range excludes its maximum, so index is 0 or 1 and exactly
		// one of the two images shows.
		ImageApp1.gameObject.SetActive(index == 0);
		ImageApp2.gameObject.SetActive(!ImageApp1.gameObject.activeSelf);

		// Hidden here so an ending left open from an earlier visit doesn't show during the slide.
		PanelEnding.SetActive(false);

	}

	public void Open(){ //After Preset and MovePanel

		// Complete only when every level from 0 to QUESTION - 1 has a best score above zero; the
		// first zero ends the scan.
		var isComplete = true;
		for(var i = 0; i < Data.QUESTION; i++){
			if(PlayerPrefs.GetInt(Data.KEY_BESTSCORES + i, 0) == 0){
				isComplete = false;
				break;
			}
		}

		if(isComplete){
			ProjectManagerScript.PlayEffect(Data.EFFECT_ENDING);
			PanelEnding.SetActive(true);
			var image = PanelEnding.GetComponent<Image>();
			var imageColor = image.color;
			imageColor.a = 0.1f;
			image.color = imageColor;
			ImageLogo.color = new Color(1, 1, 1, 0);
			ImageThankyou.color = new Color(1, 1, 1, 0);
			ButtonApp.gameObject.SetActive(false);
			TextApp.gameObject.SetActive(false);
			ButtonClose.gameObject.SetActive(false);
			// EventSystem and the back key stay off in this branch; CoroutineEnding restores them
			// after the fade.
			StartCoroutine(CoroutineEnding());
		}else{
			var effect = isClear ? Data.EFFECT_CLEARED : Data.EFFECT_FAILED;
			ProjectManagerScript.PlayEffect(effect);
			if(isClear){
				StartCoroutine(CoroutineScoreJump());
			}
			EventSystem.SetActive(true);
			Data.Instance.isBackKey = true;
		}

		// Particles run for any clear, whether or not the ending plays.
		if(isClear){
			StartCoroutine(CoroutineParticle());
		}
	}

	public void OnClickRestart(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		ProjectManagerScript.MovePanel(Data.PANEL_GAME);
	}
	public void OnClickNext(){
		// There is no bounds check here; PreOpen disables Next when the next level is locked or
		// past the last one.
		Data.Instance.level++;
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		ProjectManagerScript.MovePanel(Data.PANEL_GAME);
	}
	public void OnClickSelect(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		ProjectManagerScript.MovePanel(Data.PANEL_SELECT);
	}

	public void OnClickApp(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		Application.OpenURL("market://details?id=com.example.tilepuzzle");
	}
	public void OnClickClose(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		PanelEnding.SetActive(false);
	}

}
