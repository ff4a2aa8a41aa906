using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake runs once, so page 1 is shown only on the first activation. Later activations keep the
/// pages as the OK buttons left them.
/// </summary>
public class TutorialCanvasBehaviour : MonoBehaviour
{   
	// Awake is called when the script instance is being loaded.
    void Awake () {
		transform.Find("Page1").gameObject.SetActive(true);
		transform.Find("Page2").gameObject.SetActive(false);

		transform.Find("Page1").Find("OKButton1").gameObject.GetComponent<Button>().onClick.AddListener(() => {
			pressOkButton1();
		});

		transform.Find("Page2").Find("OKButton2").gameObject.GetComponent<Button>().onClick.AddListener(() => {
			pressOkButton2();
		});

	}
	
    // Update is called once per frame
    void Update () {
	
	}

	// Called when this GameObject has just been set to active.
	void OnEnable() {
		if(Globals.instance == null) {
			return;
		}
	}

	public void pressOkButton1() {
		transform.Find("Page1").gameObject.SetActive(false);
		transform.Find("Page2").gameObject.SetActive(true);
	}

	public void pressOkButton2() {
		transform.Find("Page2").gameObject.SetActive(false);
		// The state changes to Play before TutorialCompleted is raised, so its handlers already
		// see play.
		Globals.instance.ec.eventOccured("GameStateChanged", "Play");
		Globals.instance.ec.eventOccured("TutorialCompleted", null);
	}
}
