using UnityEngine;

/// <summary>
/// Boss challenge lost (settlement/ui_BossFightLost), pushed by FightUIControll.ChallengeBossLost
/// when the countdown of a type-3 stage ran out (and run by Revive on doulong when the runner gives
/// up). It takes no data; ButtonContinue and ButtonClose go back to the home screen.
/// </summary>
public class BossFightLost : UIBase
{
    private void Start()
    {
        //初始化时游戏继续
        Time.timeScale = 1;
    }

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "ButtonContinue" || button.name == "ButtonClose")
        {
            SceneController.replaceScene(SceneController.SceneType.E_Game);
        }
    }
}
