/*
 * Start-screen UI that loads the game scene when its start button is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEnterGame : UIBase {
	// Use this for initialization
	void Start () {
	  
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnClick()
    {
        // Only a selected object named Button_start changes the scene.
        GameObject current = EventSystem.current.currentSelectedGameObject;
        if (current.name == "Button_start")
        {
            SceneController.replaceScene(SceneName.GameScene);
        }
    }
}
