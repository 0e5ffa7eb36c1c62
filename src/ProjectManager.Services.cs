/*
 * Shared services for the panel scripts. Per-level progress lives in PlayerPrefs under keys made
 * by appending the level number to a Data key prefix, and GetClearCount reads the best-score keys
 * that LevelSave writes. Level strings go through Encryption to be decoded. AudioSources[0] is the
 * music track: PlayEffect skips it, while MuteMusic and CoroutineMusicStop control it. MovePanel
 * records the target in Data.Instance.panel and starts a slide that calls the target manager's
 * PreOpen first, then its Open or a return of input once the slide ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public partial class ProjectManager : MonoBehaviour {

	public static bool isSafeArea = false;

	/// <summary>
	/// Counts the cleared levels (best score above zero) on the page that holds level. With a page
	/// size of 20, level 27 rounds down to 20 and keys 20 through 39 are checked.
	/// </summary>
	public int GetClearCount(int level){

		var count = 0;
		var top = level / Data.VIEW * Data.VIEW;

		for(var i = 0; i < Data.VIEW; i++){
			var no = top + i;
			if(PlayerPrefs.GetInt(Data.KEY_BESTSCORES + no, 0) > 0){
				count++;
			}
		}

		return count;

	}

	/// <summary>
	/// Rijndael with a 128-bit block is AES. Key and IV come from one PBKDF2 stream: the first 16
	/// bytes become the key and the next 16 the IV. The same strings give the same key and IV on
	/// every call, which is what lets decryption undo encryption.
	/// </summary>
	public string Encryption(string val, bool isDecryptor = false){
		
		var rijndael = new RijndaelManaged();
		rijndael.KeySize = 128;
		rijndael.BlockSize = 128;

		var password = "ENCRYPTION_PASSWORD_PLACEHOLDER";
		var salt = "ENCRYPTION_SALT_PLACEHOLDER";
		// Substring(1, 16) skips the first character and needs at least 17 characters in the
		// string, or it throws.
		var buffer = Encoding.UTF8.GetBytes(salt.Substring(1, 16));
		var key = new Rfc2898DeriveBytes(password.Substring(1, 16), buffer);
		key.IterationCount = 1000;
		rijndael.Key = key.GetBytes(rijndael.KeySize / 8);
		rijndael.IV = key.GetBytes(rijndael.BlockSize / 8);

		// Decrypting takes Base64 in and returns UTF-8 text, and encrypting goes the other way, so
		// the output of one mode feeds the other. Malformed Base64 or mismatched key bytes make
		// the transform throw.
		var workBuffer = isDecryptor ? System.Convert.FromBase64String(val) : Encoding.UTF8.GetBytes(val);
		var encryptor = isDecryptor ? rijndael.CreateDecryptor() : rijndael.CreateEncryptor();
		var outBuffer = encryptor.TransformFinalBlock(workBuffer, 0, workBuffer.Length);
		encryptor.Dispose();
		return isDecryptor ? Encoding.UTF8.GetString(outBuffer) : System.Convert.ToBase64String(outBuffer);

	}

	/// <summary>
	/// The level's data as GameManager reads it, decrypted from the table that LevelCreator's log
	/// lines fill.
	/// </summary>
	public string GetLevelData(int level){

		return Encryption(LevelData.Levels[level], true);

	}

	/// <summary>
	/// Clears the level's in-progress state but leaves its best score, so a cleared level stays
	/// cleared and still counts in GetClearCount.
	/// </summary>
	public void LevelReset(int level){

		PlayerPrefs.SetString(Data.KEY_HISTORIES + level, string.Empty);
		PlayerPrefs.SetInt(Data.KEY_SCORES + level, 0);
		PlayerPrefs.SetInt(Data.KEY_TIMES + level, 0);
		PlayerPrefs.SetInt(Data.KEY_HINTS + level, 0);
		PlayerPrefs.SetInt(Data.KEY_UNDOS + level, 0);
		PlayerPrefs.Save();

	}

	/// <summary>
	/// The last-played level is written on every call. The best score is written only with isBest,
	/// and the flush to disk happens only with isSave.
	/// </summary>
	public void LevelSave(int level, bool isBest = false, bool isSave = false){

		PlayerPrefs.SetString(Data.KEY_HISTORIES + level, Data.Instance.history);
		PlayerPrefs.SetInt(Data.KEY_SCORES + level, Data.Instance.score);
		PlayerPrefs.SetInt(Data.KEY_TIMES + level, Data.Instance.time);
		PlayerPrefs.SetInt(Data.KEY_HINTS + level, Data.Instance.hint);
		PlayerPrefs.SetInt(Data.KEY_UNDOS + level, Data.Instance.undo);

		if(isBest){
			PlayerPrefs.SetInt(Data.KEY_BESTSCORES + level, Data.Instance.bestScore);
		}

		PlayerPrefs.SetInt(Data.KEY_LASTLEVEL, Data.Instance.lastLevel);

		if(isSave){
			PlayerPrefs.Save();
		}

	}

	public void PlayEffect(int effect){ //SE

		if(Data.Instance.isSound){
			var index = 0;
			// Source 0 carries the music, so index skips it. The first idle source after it plays
			// the clip, and if every one is busy the effect is dropped.
			foreach(var audioSource in AudioSources){
				if(!audioSource.isPlaying && index > 0){
					audioSource.PlayOneShot(AudioClips[effect]);
					break;
				}
				index++;
			}
		}

	}

	public void MuteMusic(){ //BGM
		AudioSources[0].mute = !Data.Instance.isSound;
	}

	public void StopMusic(){
		StartCoroutine(CoroutineMusicStop());
	}

	public void MovePanel(int panel, int delay = 0){

		if(Data.Instance.panel == panel){
			return;
		}

		Data.Instance.isBackKey = false;
		EventSystem.SetActive(false);

		// Moving to a higher panel index slides every panel left (direction -1), and count is how
		// many panel widths to travel. The target is stored before the coroutine starts so its
		// PreOpen and Open switches see it.
		var direction = (Data.Instance.panel < panel) ? -1 : 1;
		var count = Mathf.Abs(Data.Instance.panel - panel);
		Data.Instance.panel = panel;

		StartCoroutine(CoroutineMovePanels(direction, count, delay));

	}

	private IEnumerator CoroutineMovePanels(int direction, int count, int delay){

		var moveX = 70 * count;

		switch(Data.Instance.panel){ //Preset
		case Data.PANEL_TITLE: TitleManager.PreOpen(); break;
		case Data.PANEL_SELECT: SelectManager.PreOpen(); break;
		case Data.PANEL_GAME: GameManager.PreOpen(); break;
		case Data.PANEL_RESULT: ResultManager.PreOpen(); break;
		}

		if(delay > 0){
			yield return new WaitForSeconds(delay);
		}

		for(var i = 0; i < count; i++){
			// Each step runs about PANEL_X / moveX frames of moveX each, so every step covers
			// about one PANEL_X, and longer jumps move farther per frame.
			var roop = (Data.PANEL_X / moveX);
			for(var l = 0; l < roop; l++){
				for(var j = 0; j < Panels.Length; j++){
					var vec = Panels[j].transform.localPosition;
					vec.x += moveX * direction;
					Panels[j].transform.localPosition = vec;
				}
				yield return 0;
			}
		}

		switch(Data.Instance.panel){ //Post
		case Data.PANEL_TITLE:
		// Title and Select get input back here, while Game and Result are handed to their own
		// Open.
		case Data.PANEL_SELECT: EventSystem.SetActive(true); Data.Instance.isBackKey = true; break;
		case Data.PANEL_GAME: GameManager.Open(); break;
		case Data.PANEL_RESULT: ResultManager.Open(); break;
		}

	}

	private IEnumerator CoroutineMusicStop(){

		// A volume of 0.7 gives 70 frames of -0.01, so the fade reaches zero before Stop.
		var roop = (int)(AudioSources[0].volume * 100);

		for(var i = 0; i < roop; i++){
			AudioSources[0].volume -= 0.01f;
			yield return 0;
		}
		AudioSources[0].Stop();

	}

}
