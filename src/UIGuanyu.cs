using UnityEngine;

/// <summary>
/// About screen (homepage/ui_guanyu), opened by UIHome's Button_guanyu; only Button_close does
/// anything, and it pops the screen.
/// </summary>
public class UIGuanyu : UIBase {

    public override void onButtonClick(GameObject button) {
        if(button.name == "Button_close") {
            UIController.popUI();
        }
    }
}
