/*
 * Dialog whose close button pops it, while its submit button only calls the callback set through
 * setCallBack with 0; the returned bool is ignored and submit doesn't close it.
 */
using UnityEngine;

public class UINoticeCoin : UIBase {
    public delegate bool NoticeCallBack(int buttonIndex);
    public NoticeCallBack Callback=null;

	// Use this for initialization
	void Start () {
	
	}

    void OnDestroy() {
    }

    public void setCallBack(NoticeCallBack callback) {
        Callback = callback;
    }

    public override void onButtonClick(GameObject button) {
        if(button.name == "Button_close") {
            UIController.popUI();
        } else if(button.name == "Button_submit") {
            if(Callback != null) {
                Callback(0);               
            }
        }
    }
}
