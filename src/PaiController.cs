/*
 * Drives one tile button's visuals: a mark image, a selection ring and a hint marker, found as
 * children named Image, Select and Hint. Awake caches these and their starting colours so AllReset
 * can restore a fresh tile. Match, StaticMatch, Put, Tap and Fever switch states and start
 * coroutines. Each coroutine changes values by a fixed step per frame through yield return 0, and
 * the mark and ring effects hide their object when done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PaiController : MonoBehaviour
{
	public bool IsMatch;        // マッチ

	Image Image;
	Button Button;
	GameObject ImageMarkObject;
	GameObject ImageSelectObject;
	GameObject ImageHintObject;
	Image ImageMark;
	Image ImageSelect;
	Color ImageMarkColor;
	Color ImageSelectColor;
	int feverRotation;
	float feverScale;

	/// <summary>
	/// If a named child is missing, reading .gameObject from the null Transform that Find returns
	/// throws. The colours are cached so that animations start from the authored values and can be
	/// reset to them.
	/// </summary>
	void Awake()
	{
		Image = gameObject.GetComponent<Image>();
		Button = gameObject.GetComponent<Button>();
		ImageMarkObject = transform.Find("Image").gameObject;
		ImageSelectObject = transform.Find("Select").gameObject;
		ImageHintObject = transform.Find("Hint").gameObject;
		ImageMark = ImageMarkObject.GetComponent<Image>();
		ImageSelect = ImageSelectObject.GetComponent<Image>();
		ImageMarkColor = ImageMark.color;
		ImageSelectColor = ImageSelect.color;
	}

	void Start()
	{
		AllReset();
	}

	void Update()
	{

	}

	IEnumerator CoroutineJump()
	{
		// Rises one unit a frame for 8 frames, then drops back the same way, ending where it
		// started.
		int num = 8;
		for (int i = 0; i < num; i++)
		{
			Vector3 vec = transform.localPosition;
			vec.y += 1;
			transform.localPosition = vec;
			yield return 0;
		}
		for (int i = 0; i < num; i++)
		{
			Vector3 vec = transform.localPosition;
			vec.y -= 1;
			transform.localPosition = vec;
			yield return 0;
		}
	}

	IEnumerator CoroutineSelect()
	{
		// Over ten frames the ring grows by 0.15 in total and its alpha falls by 1.0 from the
		// cached colour, so an opaque ring fades out before Select(false) hides it.
		Vector3 scale = ImageSelectObject.transform.localScale;
		Color color = ImageSelectColor;

		for (int i = 0; i < 10; i++)
		{
			scale.x += 0.015f;
			scale.y += 0.015f;
			ImageSelectObject.transform.localScale = scale;

			color.a -= 0.1f;
			ImageSelect.color = color;

			yield return 0;
		}

		Select(false);
	}

	IEnumerator CoroutineImage(int match)
	{
		Color color = ImageMarkColor;
		Vector3 scale = ImageMarkObject.transform.localScale;
		Vector3 rotation = new Vector3 (0, 0, 0);

		// match picks the effect: 0 shrinks by 1.0 in total, 1 and 2 also spin 300 degrees in
		// opposite directions, and 3 grows by 0.2; other values act like 0. From AllReset's scale
		// of 1, case 0 ends at 0.
		for (int i = 0; i < 10; i++) 
		{
			float a = -0.1f;
			float b = -0.1f;
			float r = 0f;

			switch (match)
			{
				case 0:
					break;

				case 1:
					r = -30f;
					break;

				case 2:
					r = 30f;
					break;

				case 3:
					a = 0.02f;
					b = 0.02f;
					break;
				
				default:
					break;
			}

			color.a -= 0.1f;
			ImageMark.color = color;
			scale.x += a;
			scale.y += b;
			ImageMarkObject.transform.localScale = scale;
			rotation.z += r;
			ImageMarkObject.transform.localRotation = Quaternion.Euler(rotation);

			yield return 0;
		}

		ImageMarkObject.SetActive (false);
	}

	IEnumerator CoroutineFever()
	{
		Color color = ImageMarkColor;
		Vector3 scale = ImageMarkObject.transform.localScale;
		Vector3 rotation = new Vector3(0, 0, 0);

		int roop = 40;
		for (int i = 0; i < roop; i++)
		{
			// Spread over 40 frames, so the total change equals feverScale in scale, feverRotation
			// degrees in rotation and full alpha.
			color.a -= 1f / roop;
			ImageMark.color = color;
			scale.x += feverScale / roop;
			scale.y += feverScale / roop;
			ImageMarkObject.transform.localScale = scale;
			// The float cast keeps the fraction; e.g. 50 degrees gives 1.25 per frame, where
			// integer division would give 1.
			rotation.z += (float)feverRotation / roop;
			ImageMarkObject.transform.localRotation = Quaternion.Euler(rotation);

			yield return 0;
		}

		ImageMarkObject.SetActive(false);
	}

	/// <summary>
	/// Start calls this once; it restores the authored look and makes the tile tappable again.
	/// </summary>
	public void AllReset ()
	{
		IsMatch = false;
		Button.enabled = true;
		Image.enabled = true;
		Image.color = new Color(1f, 1f, 1f);
		ImageMarkObject.SetActive (true);
		ImageMarkObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		ImageMarkObject.transform.localRotation = new Quaternion (0f, 0f, 0f, 0f);
		ImageMark.color = ImageMarkColor;
		ImageSelectObject.transform.localScale = new Vector3(1f, 1f, 1f);
		ImageSelect.color = ImageSelectColor;
		Select (false);
		Hint(false);
	}

	public void Put ()
	{
		// The object is activated first because Unity cannot start a coroutine on an inactive
		// object.
		gameObject.SetActive (true);
		StartCoroutine(CoroutineJump());
	}

	public void StaticMatch ()
	{
		// Puts the tile straight into the matched state with no animation.
		IsMatch = true;
		Button.enabled = false;
		Image.enabled = false;
		ImageMarkObject.SetActive (false);
		Select (false);
		Hint(false);
	}

	public void Match (int match)
	{
		IsMatch = true;
		// The button is disabled so the tile takes no more taps while its mark and ring animate
		// out.
		Button.enabled = false;
		Image.enabled = false;
		StartCoroutine (CoroutineImage (match));
		StartCoroutine (CoroutineSelect ());
	}

	public void Select (bool isActive)
	{
		ImageSelectObject.SetActive(isActive);
	}

	public void Hint(bool isActive)
	{
		ImageHintObject.SetActive(isActive);
	}

	public void Tap(bool isTap)
	{
		Button.enabled = isTap;

		// A non-tappable tile is tinted with Data.Instance.assist, and a tappable one returns to
		// white.
		Color assist = isTap ? new Color(1f, 1f, 1f) : Data.Instance.assist;
		Image.color = assist;
	}

	public void Fever ()
	{
		// The mark is reset first, since Match or StaticMatch may have hidden, shrunk or faded it.
		ImageMarkObject.SetActive (true);
		ImageMarkObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		ImageMarkObject.transform.localRotation = new Quaternion (0f, 0f, 0f, 0f);
		ImageMark.color = ImageMarkColor;

		feverRotation = Random.Range (-200, 200);
		// The int overload of Random.Range excludes the max, so feverScale is 1 to 9 and
		// feverRotation is -200 to 199.
		feverScale = Random.Range (1, 10);
		StartCoroutine (CoroutineFever ());
	}
}
