using UnityEngine;

/// <summary>
/// Boss challenge screen (challengeboss/ui_challengeboss), pushed by UIHome once the server time is
/// in UIHome.SignDate; only Button_close does anything, and it pops the screen.
/// </summary>
public class UIChallengeBoss : UIBase {

    public override void onButtonClick(GameObject button) {
        if(button.name == "Button_close") {
            UIController.popUI();
        }
    }
}
