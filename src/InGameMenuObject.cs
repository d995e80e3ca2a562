/*
 * Each frame casts a ray from the main camera up to gazeDistance and sets isActive when the first
 * hit is menuObject. A hint text fades toward hintAlpha while gazed and toward zero otherwise.
 * While onStart is false, isActive stays false and the hint fades out.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenuObject : MonoBehaviour {

	public bool isActive { get; private set; }

	public Transform menuObject;
	public float gazeDistance = 15;

	public Text hint;
	public float hintAlpha = 0.5f;
	public float fadeSpeed = 2;

	[HideInInspector]
	public bool onStart;

	private float desiredHintAlpha;

	private static InGameMenuObject _instance;
	public static InGameMenuObject instance { 
		get { 
			if(_instance == null)
				_instance = FindObjectOfType<InGameMenuObject>();
			return _instance; 
		}
	}

	void Start () {
		isActive = false;
		onStart = true;
	}

	void Update () {
		CheckGaze();
		SetHintAlpha();
	}

	void CheckGaze() {
		if(Camera.main == null)
			return;

		if(!onStart) {
			isActive = false;
			return;
		}

		Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
		RaycastHit hit;

		if(Physics.Raycast(ray, out hit, gazeDistance)) { 
			if(hit.transform == menuObject) {
				isActive = true;
			} else {
				isActive = false;
			}
		} else {
			isActive = false;
		}
	}

	private void SetHintAlpha() {
		if(hint == null)
			return;
		
		if(onStart && isActive) {
			desiredHintAlpha = hintAlpha;
		} else {
			desiredHintAlpha = 0;
		}

		// Lerp by deltaTime*fadeSpeed closes only a fraction of the gap each frame, for example
		// about 3% at fadeSpeed 2 and 60 fps, so alpha would only approach the target. Snapping
		// within 0.02 lets the inequality test end.
		if(hint.color.a != desiredHintAlpha) {
			hint.color = Color.Lerp(hint.color, new Color(hint.color.r, hint.color.g, hint.color.b, desiredHintAlpha), Time.deltaTime * fadeSpeed);
			
			if(Mathf.Abs(hint.color.a - desiredHintAlpha) < 0.02f) {
				hint.color = new Color(hint.color.r, hint.color.g, hint.color.b, desiredHintAlpha);
			}
		}
	}
}
