/*
 * Shows a floating score popup. Start writes Score into the Score_Add label and colours it by
 * ComboNum. It then tweens the popup for one second to the on-screen score label while shrinking
 * it to 0.4 scale, and destroys it when that finishes. Score and ComboNum must be set before Start
 * runs.
 */
using UnityEngine;

public class ScoreFly : ObjectBase
{
    public int Score;
    public int ComboNum;

    protected GameObject m_player;
    protected GameObject ui_fight;
	// Use this for initialization
	void Start () {

        
        m_player = GameObject.Find("Player");
        ui_fight = GameObject.Find("ui_Fight");
        // Requires a ui_Fight object in the scene with this child path; otherwise label is null
        // and the move tween cannot read its position.
        Transform label = ui_fight.transform.FindChild("Anchor_TopRight/ScoreNode/ScoreLabel");
  	    transform.FindChild("Score_Add").GetComponent<UILabel>().text = Score.ToString();
        
        SetComboLabelColor(ComboNum);

        iTween.MoveTo(this.gameObject, iTween.Hash("position", label.position, "time", 1f,"easetype",iTween.EaseType.linear));
        // Only the scale tween carries the oncomplete hook. Both tweens last 1 s and are linear,
        // so the move ends together with the destroy.
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(0.4f, 0.4f, 0.4f), "time", 1f, "easetype", iTween.EaseType.linear, "oncomplete", "callback"));
	}

    void callback()
    {
        Destroy(this.gameObject);
    }
    void SetComboLabelColor(int num)
    {

        UILabel l = transform.FindChild("Score_Add").GetComponent<UILabel>();
        // Bands are checked from the highest down, and the first match wins. For example, 25 takes
        // the 20 band, while 4 or a negative count takes the default; 20 to 39 share one colour
        // pair.
        if (num >= 50)
        {
            l.color = new Color(1f, 0.91764706f, 0.8862745f);
            l.effectColor = new Color(1f, 0.13333334f, 0.043137256f);

        }
        else if (num >= 40)
        {
            l.color = new Color(1, 0.92941177f, 0.96862745f);
            l.effectColor = new Color(0.9764706f, 0, 0.78039217f);
        }
        else if (num >= 30)
        {
            l.color = new Color(0.7647059f, 0.9372549f, 0.99607843f);
            l.effectColor = new Color(0.03137255f, 0.28627452f, 0.9411765f);
        }
        else if (num >= 20)
        {
            l.color = new Color(0.7647059f, 0.9372549f, 0.99607843f);
            l.effectColor = new Color(0.03137255f, 0.28627452f, 0.9411765f);
        }
        else if (num >= 10)
        {
            l.color = new Color(0.28627452f, 0.99215686f, 1);
            l.effectColor = new Color(0.011764706f, 0.3647059f, 0.4392157f);
        }
        else if (num >= 5)
        {
            l.color = new Color(0.5372549f, 1, 0.20784314f);
            l.effectColor = new Color(0.015686275f, 0.42745098f, 0.20784314f);
        }
        else
        {
            l.color = new Color(0.9882353f, 0.95686275f, 0.8156863f);
            l.effectColor = new Color(0.84705883f, 0.42352942f, 0.10980392f);
        }
    }
}
