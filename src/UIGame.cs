using UnityEngine;

/// <summary>
/// Any button on this screen just closes it.
/// </summary>
public class UIGame : UIBase
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void onButtonClick(GameObject button)
    {
        UIController.popUI();
    }
}
