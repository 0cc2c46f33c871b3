using UnityEngine;

/// <summary>
/// Exchange-code screen (exchangecode/ui_exchangecode), opened by UIHome's Button_duihuan; only
/// Button_close does anything, and it pops the screen.
/// </summary>
public class UIExchangeCode : UIBase {

    public override void onButtonClick(GameObject button) {
        if(button.name == "Button_close") {
            UIController.popUI();
        }
    }
}
