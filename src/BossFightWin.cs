using UnityEngine;
using SimpleFramework;

/// <summary>
/// Boss challenge won (settlement/ui_BossFightWin), pushed by FightUIControll.ChallengeBossWin 3 s
/// after the boss of a type-3 stage died, with the seconds used as Data[0]. CostTime's text is the
/// format they fill. The challenge is chosen on the home screen, so ButtonContinue and ButtonClose
/// go back there, as the endless result does.
/// </summary>
public class BossFightWin : UIBase
{
    private void Start()
    {
        //初始化时游戏继续
        Time.timeScale = 1;

        UILabel costTime = transform.FindChild("Anchor_Center/CostTime").GetComponent<UILabel>();
        costTime.text = string.Format(costTime.text, Util.Int(Data[0]));
    }

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "ButtonContinue" || button.name == "ButtonClose")
        {
            SceneController.replaceScene(SceneController.SceneType.E_Game);
        }
    }
}
