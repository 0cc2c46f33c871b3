/*
 * Keeps one shared message box. The static Show pushes homepage/ui_messagebox the first time,
 * finds it by the name ui_messagebox and caches its label objects; later calls reuse it and only
 * rewrite texts. Show clears the callback every time, so callers set buttons and the callback
 * after it. A press passes 0 for either submit button and 1 for cancel. The box pops only when the
 * callback returns true or none is set.
 */
using UnityEngine;
using SimpleFramework;

public class UIMessagebox : UIBase {
    /// <summary>
    /// Cleared in OnDestroy, so the next Show after the box is destroyed pushes and caches a fresh
    /// one.
    /// </summary>
    protected static GameObject m_instance = null;
    public GameObject TextLabel = null;
    public GameObject OkLabel = null;
    public GameObject CancelLabel = null;
    public GameObject Ok2Label = null;
    public MessageCallBack Callback = null;//回调
    /// <summary>
    /// A callback returning false keeps the box open after the press.
    /// </summary>
    public delegate bool MessageCallBack(int buttonIndex);

    public static void Show(string text, string okText = "", string cancelText = "") {
        UIMessagebox uimessagebox = null;
        if(m_instance == null) {
            UIController.pushUI("homepage/ui_messagebox");
            m_instance = GameObject.Find("ui_messagebox");
            uimessagebox = m_instance.GetComponent<UIMessagebox>();
            uimessagebox.TextLabel = m_instance.transform.FindChild("Anchor_center/Label_info").gameObject;
            uimessagebox.OkLabel = m_instance.transform.FindChild("Anchor_center/Button_submit/Label").gameObject;
            uimessagebox.CancelLabel = m_instance.transform.FindChild("Anchor_center/Button_cancel/Label").gameObject;
            uimessagebox.Ok2Label = m_instance.transform.FindChild("Anchor_center/Button_submit2/Label").gameObject;
        } else {
            uimessagebox = m_instance.GetComponent<UIMessagebox>();
        }
        m_instance.GetComponent<UIBase>().enabled = false;
        // An empty argument leaves the current text in place, so a reused box keeps earlier texts
        // for defaulted arguments. okText sets the labels of both submit buttons.
        if(text != string.Empty) {
            uimessagebox.TextLabel.GetComponent<UILabel>().text = text;
        }
        if(okText != string.Empty) {
            uimessagebox.OkLabel.GetComponent<UILabel>().text = okText;
            uimessagebox.Ok2Label.GetComponent<UILabel>().text=okText;
        }
        if(cancelText != string.Empty) {
            uimessagebox.CancelLabel.GetComponent<UILabel>().text = cancelText;
        }
        // Drops any callback from an earlier Show, so setCallBack has to be called after Show.
        setCallBack(null);
    }

    public static void ShowWithNoAni(string text, string okText = "", string cancelText = "") {
        Show(text, okText, cancelText);
        // Turns off the center Animator after Show, so the box appears without its animation.
        Transform center = m_instance.transform.FindChild("Anchor_center");
        center.GetComponent<Animator>().enabled = false;
    }

    public static void setCallBack(MessageCallBack callback) {
        // Does nothing when no box is open.
        if(m_instance != null) {
            UIMessagebox uimessagebox = m_instance.GetComponent<UIMessagebox>();
            uimessagebox.Callback = callback;
        }
    }

    /// <summary>
    /// A value of 1 shows only Button_submit2, and 2 shows submit and cancel; any other value keeps
    /// the current buttons. Nothing happens when no box is open.
    /// </summary>
    public static void setButtonNum(int num) {
        if(m_instance == null) {
            return;
        }
        UIMessagebox uimessagebox = m_instance.GetComponent<UIMessagebox>();
        GameObject button_submit = m_instance.transform.FindChild("Anchor_center/Button_submit").gameObject;
        GameObject button_cancel = m_instance.transform.FindChild("Anchor_center/Button_cancel").gameObject;
        GameObject button_submit2 = m_instance.transform.FindChild("Anchor_center/Button_submit2").gameObject;
        switch(num) {
            case 1:
                button_submit.SetActive(false);
                button_cancel.SetActive(false);
                button_submit2.SetActive(true);
                break;
            case 2:
                button_submit.SetActive(true);
                button_cancel.SetActive(true);
                button_submit2.SetActive(false);
                break;
            default:
                break;
        }
    }
    void Start() {

    }

    void OnDestroy() {
        m_instance = null;
    }
    public override void onButtonClick(GameObject button) {
        // Button_close, or any press with no callback set, closes the box.
        bool bfinish = true;
        if(button.name == "Button_close") {
            //do nothing
        } else if(button.name == "Button_submit") {
            if(Callback != null) {
                bfinish = Callback(0);
            }
        } else if(button.name == "Button_submit2") {
            if(Callback != null) {
                bfinish = Callback(0);
            }
        } else if(button.name == "Button_cancel") {
            if(Callback != null) {
                bfinish = Callback(1);
            }
        }
        if(bfinish) {
            UIController.popUI();
        }
    }

}
