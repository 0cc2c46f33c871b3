using UnityEngine;

/// <summary>
/// Leaderboard rules (endlessmode/ui_rule), opened by UIHighscore's Button_desc; only Button_close
/// does anything, and it pops the screen back to the leaderboard.
/// </summary>
public class UIRule : UIBase {

    public override void onButtonClick(GameObject button) {
        if(button.name == "Button_close") {
            UIController.popUI();
        }
    }
}
