using UnityEngine;

/// <summary>
/// Pet screen; only Button_close does anything, and it pops the screen.
/// </summary>
public class UIPet : UIBase {

    public UIPet() {
        
    }

    // Use this for initialization
    void Start() {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void onButtonClick(GameObject button) {
        if(button.name == "Button_left") {

        } else if(button.name == "Button_right") {

        } else if(button.name == "Button_close") {
            UIController.popUI();
        } else if(button.name == "Button_comit") {

        }
    }
}
