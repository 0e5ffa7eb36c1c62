/*
 * Runs the level-select screen. Awake builds a grid of level buttons on each page panel plus one
 * shared set of reset buttons. The Update methods refresh these from PlayerPrefs for the page
 * index held in panel. That index starts from the last-played level, changes with the up and down
 * buttons, and decides both the vertical scroll positions and which reset buttons show. Page
 * changes run a slide-and-fade coroutine that blocks input until the refresh is done. Choosing a
 * level, the last level or Back hands control to ProjectManager.MovePanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SelectManager : MonoBehaviour {

	public GameObject ProjectManager = null;

	public GameObject EventSystem = null;
	public GameObject ImageSelect_en = null;
	public GameObject ImageSelect_ja = null;
	public GameObject ButtonLevelDown = null;
	public GameObject ButtonLevelUp = null;
	public Button ButtonAssist = null;
	public Text TextUnlock = null;
	public GameObject ButtonLast_en = null;
	public GameObject ButtonLast_ja = null;
	public GameObject[] PanelLevels = null;
	public GameObject PanelEdit = null;
	public Button ButtonLevelPrefab = null;
	public Button ButtonResetPrefab = null;

	public const int  PANEL_Y = 1200;
	public const string NAME_BUTTONRESET = "ButtonReset";

	private int panel = 0;
	private ProjectManager ProjectManagerScript = null;
	private List<CanvasGroup> CanvasGroups = new List<CanvasGroup>();

	private void Awake(){

		const int Cell = 130;
		var px = -Cell * 2;
		var py = 160;

		var no = 0;

		for(var k = 0; k < PanelLevels.Length; k++){
			CanvasGroups.Add(PanelLevels[k].GetComponent<CanvasGroup>());
			// Each page is 4 rows by 5 columns: x runs from -260 to 260 and y from 160 down to
			// -230, in steps of 130. no keeps counting across pages, so levels are numbered
			// continuously.
			for(var i = 0; i < 4; i++){
				for(var j = 0; j < 5; j++){
					var button = Instantiate(ButtonLevelPrefab);
					button.transform.SetParent(PanelLevels[k].transform);
					button.transform.localPosition = new Vector3(px + Cell * j, py - Cell * i, 0);
					button.transform.localScale = new Vector3(1, 1, 1);
					button.GetComponent<ButtonLevelAndReset>().level = no;
					button.transform.Find("Number").GetComponent<Text>().text = (no + 1).ToString();
					// Reset buttons are made only for the first page and hold the in-page index 0
					// to 19. OnClickReset adds the current page offset, so one set serves every
					// page.
					if(k == 0){
						var reset = Instantiate(ButtonResetPrefab);
						reset.transform.SetParent(PanelEdit.transform);
						reset.name = NAME_BUTTONRESET;
						reset.transform.localPosition = button.transform.localPosition;
						reset.transform.localScale = button.transform.localScale;
						reset.GetComponent<ButtonLevelAndReset>().reset = no;
					}
					no++;
				}
			}
		}

		ProjectManagerScript = this.ProjectManager.GetComponent<ProjectManager>();

	}

	private void Start(){

		var isEn = Data.Instance.isEn;

		ImageSelect_en.SetActive(isEn);
		ImageSelect_ja.SetActive(!isEn);

		ButtonLast_en.SetActive(isEn);
		ButtonLast_ja.SetActive(!isEn);

		// Opens on the page that holds the last-played level.
		panel = PlayerPrefs.GetInt(Data.KEY_LASTLEVEL, 0) / Data.VIEW;
		UpdateButtonLevel();
		UpdatePanel();
		UpdateButtonLast();

	}

	private void Update () {

	}

	private void UpdateButtonLevel(){
		// Up is usable only when a next page exists and every level on this page is cleared. The
		// debug flag lifts the clear rule for panels below index 4.
		var unlock = (panel + 1 < PanelLevels.Length) && ProjectManagerScript.GetClearCount(panel * Data.VIEW) >= Data.VIEW;
		if((panel + 1 < 5) && Data.Instance.isDebug){
			unlock = true;
		}
		ButtonLevelDown.GetComponent<Button>().interactable = panel > 0;
		ButtonLevelUp.GetComponent<Button>().interactable = unlock;
	}

	private void UpdateAssist(){
		ButtonAssist.GetComponent<Image>().color = Data.Instance.assist;
	}

	private void UpdatePanel(){

		var array = new int[Data.VIEW];

		for(var i = 0; i < PanelLevels.Length; i++){

			var clearCount = 0;

			// GetComponentInChildren returns the panel's own Transform, and iterating that
			// Transform visits its direct children, so every direct child must carry
			// ButtonLevelAndReset.
			var buttons = PanelLevels[i].gameObject.GetComponentInChildren<Transform>();
			foreach(Transform button in buttons){

				var level = button.GetComponent<ButtonLevelAndReset>().level;
				var score = PlayerPrefs.GetInt(Data.KEY_BESTSCORES + level, 0);
				button.transform.Find("Score").GetComponent<Text>().text = (score > 0) ? String.Format("{0:#,0}", score) : "--";
				button.transform.Find("Clear").gameObject.SetActive(score > 0);
				var history = PlayerPrefs.GetString(Data.KEY_HISTORIES + level, string.Empty);
				button.transform.Find("Pause").gameObject.SetActive(history.Length > 0);

				if(score > 0){
					clearCount++;
				}

				if(i == panel){
					// Only the visible page fills array, indexed by in-page position, for the
					// reset buttons below.
					array[level % Data.VIEW] = history.Length;
				}

			}

			//Scroll

			var vec = PanelLevels[i].transform.localPosition;
			// Places page i at PANEL_Y × (i − panel). With panel 1, page 0 sits at −1200, page 1
			// at 0 and page 2 at 1200.
			vec.y = PANEL_Y * i - (PANEL_Y * panel);
			PanelLevels[i].transform.localPosition = vec;

			//Unlock

			if(i == panel){
				if(clearCount == Data.VIEW){
					TextUnlock.text = "COMPLETE!";
					TextUnlock.color = new Color(0.074f, 0.678f, 0.403f);
				}else{
					TextUnlock.text = "UNLOCK [" + clearCount + " / 20]";
					TextUnlock.color = new Color(0.196f, 0.196f, 0.196f);
				}
			}

		}

		//Reset

		var reset = PanelEdit.gameObject.GetComponentInChildren<Transform>();
		foreach(Transform item in reset){
			if(item.name == NAME_BUTTONRESET){
				var level = item.GetComponent<ButtonLevelAndReset>().reset;
				// A reset button shows only where the visible level has a saved history to clear.
				item.gameObject.SetActive(array[level] > 0);
			}
		}

	}

	//UpdateButtonLast

	private void UpdateButtonLast(){
		var interactable = false;
		// -1 marks that no level has been played yet, which leaves Last disabled. Last is also
		// disabled when that level's saved history is empty.
		var level = PlayerPrefs.GetInt(Data.KEY_LASTLEVEL, -1);
		if(level >= 0){
			interactable = PlayerPrefs.GetString(Data.KEY_HISTORIES + level, string.Empty).Length > 0;
		}
		ButtonLast_en.GetComponent<Button>().interactable = interactable;
		ButtonLast_ja.GetComponent<Button>().interactable = interactable;
	}

	//GetAssistColor

	private Color GetAssistColor(int color){
		// The array has five entries, so color must be 0 to 4; entry 4 is plain white.
		var COLORS = new Color[]{
			new Color(0.8f, 0.8f, 0.8f), //0 White
			new Color(0.94f, 0.745f, 0.745f), //1 Red
			new Color(0.658f, 0.756f, 0.682f), //2 Green
			new Color(0.78f, 0.796f, 1.0f), //3 Blue
			new Color(1.0f, 1.0f, 1.0f), //4 No
		};
		return COLORS[color];
	}

	private IEnumerator CoroutineMovePanels(int direction){

		const int moveY = 100;
		// Twelve frames of 100 cover one PANEL_Y. The caller has already changed panel, so the new
		// page fades in from 0 by 1/11 per frame while the others fade out, and clamping keeps
		// alpha within 0 to 1.
		var roop = PANEL_Y / moveY;

		EventSystem.SetActive(false);
		TextUnlock.gameObject.SetActive(false);

		CanvasGroups[panel].alpha = 0;
		var alpha = 1.0f / (roop - 1);

		for(var i = 0; i < roop; i++){
			for(var j = 0; j < PanelLevels.Length; j++){
				var vec = PanelLevels[j].transform.localPosition;
				vec.y += moveY * direction;
				PanelLevels[j].transform.localPosition = vec;
				CanvasGroups[j].alpha += (j == panel) ? alpha : -alpha;
				if(CanvasGroups[j].alpha > 1.0f){
					CanvasGroups[j].alpha = 1.0f;
				}else
				if(CanvasGroups[j].alpha < 0.0f){
					CanvasGroups[j].alpha = 0.0f;
				}
			}
			yield return 0;
		}

		// After the slide, UpdatePanel sets the positions exactly and refreshes the new page.
		UpdateButtonLevel();
		UpdatePanel();
		TextUnlock.gameObject.SetActive(true);
		EventSystem.SetActive(true);

	}

	public void PreOpen(){ //After Result or Title

		// Returns to the page of the last-played level and makes every page fully opaque again,
		// since slides leave the other pages at alpha 0.
		panel = PlayerPrefs.GetInt(Data.KEY_LASTLEVEL, 0) / Data.VIEW;
		foreach(var canvasGroup in CanvasGroups){
			canvasGroup.alpha = 1;
		}

		UpdateButtonLevel();

		var assist = PlayerPrefs.GetInt(Data.KEY_COLOR, 0);
		Data.Instance.assist = GetAssistColor(assist);
		UpdateAssist();

		UpdatePanel();
		UpdateButtonLast();
		PanelEdit.SetActive(false);

	}

	public void OnClickLevelDown(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		// There is no range check here. UpdateButtonLevel disables Down on page 0 and Up while
		// locked, and input is off during the slide.
		panel--;
		StartCoroutine(CoroutineMovePanels(1));
	}
	public void OnClickLevelUp(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		panel++;
		StartCoroutine(CoroutineMovePanels(-1));
	}

	public void OnClickAssist(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		var assist = PlayerPrefs.GetInt(Data.KEY_COLOR, 0);
		// Cycles the stored index through 0 to ASSIST − 1 and saves it.
		assist = (assist + 1) % Data.ASSIST;
		PlayerPrefs.SetInt(Data.KEY_COLOR, assist);
		Data.Instance.assist = GetAssistColor(assist);
		UpdateAssist();
	}

	public void OnClickEdit(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		PanelEdit.SetActive(true);
	}
	public void OnClickClose(){ //Edit
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		PanelEdit.SetActive(false);
		// Resets made in the edit panel can empty the last level's history, so Last is checked
		// again.
		UpdateButtonLast();
	}

	public void OnClickLevel(int level){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		// Fades the music out before the game panel opens.
		ProjectManagerScript.StopMusic();
		Data.Instance.level = level;
		ProjectManagerScript.MovePanel(Data.PANEL_GAME);
	}
	public void OnClickReset(int reset){
		ProjectManagerScript.PlayEffect(Data.EFFECT_RESET);
		// reset is an in-page index, so with a page of 20, button 3 on page 2 resets level 43.
		ProjectManagerScript.LevelReset(panel * Data.VIEW + reset);
		UpdatePanel();
	}

	public void OnClickLast(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		Data.Instance.level = PlayerPrefs.GetInt(Data.KEY_LASTLEVEL, 0);
		ProjectManagerScript.MovePanel(Data.PANEL_GAME);
	}
	public void OnClickBack(){
		ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
		ProjectManagerScript.MovePanel(Data.PANEL_TITLE);
	}

}
