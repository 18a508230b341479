/*
 * Shows a pooled floating number. Lunch displays a signed value and restarts the animation, Update
 * fades the text over 0.75 seconds, and End parks the label at the trash position.
 */
using UnityEngine;

public class TextAnim : MonoBehaviour  {

	private bool inUse = false;
	private int param = 0;
	private TextMesh text;
	private Animator animText;
	private float timeCnt;
	private float length = 0.75f;
	
	void Awake () {
		text = transform.GetChild(0).transform.GetComponent<TextMesh>();
		animText = transform.GetComponent<Animator>();
	}

	/// <summary>
	/// Adds to the value already shown: a label showing -10 that relaunches with -5 shows -15.
	/// </summary>
	public void ReLaunch(int value, Color c) {
		Lunch(param+value, c);
	}

	public void Lunch(int value, Color c) {
		param = value;
		text.transform.localPosition = Vector3.zero;
		timeCnt = 0;
		// Positive values get a "+", negative ones already carry "-", and zero shows "0".
		text.text = ((param>0)?"+":string.Empty) + param.ToString();
		text.color = c;
		inUse = true;

		animText.Play(0, 0);
	}

	public void End() {
		inUse = false;
		param = 0;
		transform.position = Declarations.TRASH;
	}

	public bool IsInUse() {
		return inUse;
	}

	public bool CanRelaunch(Vector3 position) {
		// Merges only when within about 0.32 units (squared distance under 0.1) and under 0.2
		// seconds after launch.
		if((transform.position-position).sqrMagnitude < 0.1 && timeCnt<0.2f) {
			return true;
		}
		return false;

	}


	void Update () {
		Color c = text.color;
		c.a = 1-timeCnt/length;
		text.color = c;
		timeCnt+=Time.deltaTime;

	}
}
