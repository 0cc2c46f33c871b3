/*
 * Shows a short tip text. Each Show destroys any tip still on screen, then loads and instantiates
 * the homepage/ui_tiplayer prefab and sets its label. Two seconds after Start, FadeOut lowers the
 * background and label alpha by 0.2 every 0.06 s and destroys the tip once the next value would
 * not be above zero.
 */
using UnityEngine;
using SimpleFramework.Manager;

public class UITiplayer : UIBase {
    protected static UITiplayer m_instance = null;
    UISprite m_background;
    UILabel m_label;

    public static void Show(string text) {
        if(m_instance != null) {
            // DestroyImmediate removes the old tip right away, so the new one replaces it.
            GameObject.DestroyImmediate(m_instance.gameObject);
            m_instance = null;
        }
        string path = "homepage/ui_tiplayer";
        string url=UIController.getUIPath(path);
        var scene = AssetsManager.Load(url);
        var instance = (GameObject) Instantiate(scene);
        instance.name = "ui_tiplayer";
        m_instance = instance.GetComponent<UITiplayer>();
        m_instance.setText(text);
    }

    void setText(string text) {
        Transform label = m_instance.transform.FindChild("Anchor_center/Label_info");
        UILabel txtbox = label.GetComponent<UILabel>();
        txtbox.text = text;
    }

    // Use this for initialization
	void Start () {
        m_background = this.transform.FindChild("Anchor_center/Sprite").GetComponent<UISprite>();
        m_label = this.transform.FindChild("Anchor_center/Label_info").GetComponent<UILabel>();
        InvokeRepeating("FadeOut",2f,0.06f);
    }

    void FadeOut() {
        // Alpha is read from the background only, and the label is set to the same value.
        float alpha = m_background.alpha;
        alpha -= 0.2f;
        if(alpha > 0) {
            m_background.alpha = alpha;
            m_label.alpha = alpha;
        } else {
            CancelInvoke("FadeOut");
            hide();
        }
    }
	
	void hide() {
        if(m_instance != null) {
            GameObject.DestroyImmediate(m_instance.gameObject);
            m_instance = null;
        }
    }

    void OnDestroy() {
        m_instance = null;
    }
}
