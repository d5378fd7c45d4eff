using UnityEngine;
using UnityEngine.UI;

public class BundleVersion : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Shows the app version set in the player settings.
        GetComponent<Text>().text = Application.version;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
