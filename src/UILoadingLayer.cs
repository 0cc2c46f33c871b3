using System;
using UnityEngine;


/// <summary>
/// Only one loading overlay exists at a time: each show replaces the previous instance.
/// </summary>
public class UILoadingLayer : UIBase
{
    protected static GameObject m_instatnce = null;

    public static void show(bool showDesc = false)
    {
        if (m_instatnce != null)
        {
            GameObject.DestroyImmediate(m_instatnce.gameObject);
            m_instatnce = null;
        }
		string layerName = "base/ui_loadinglayer";
		string path = UIController.getUIPath(layerName);
        UnityEngine.Object label = AssetsManager.Load(path);
        GameObject gameObject = Instantiate(label) as GameObject;
        gameObject.name = "ui_loadingLayer";
        if (showDesc)
        {
            Transform descTranform = gameObject.transform.FindChild("Anchor_Center/Label_desc");
            descTranform.gameObject.SetActive(showDesc);
            
        }

        m_instatnce = gameObject;
    }

	/// <summary>
	/// Same overlay with the Anchor_Center content hidden, so it only blocks input behind it.
	/// </summary>
	public static void ShowMask()
	{
		if (m_instatnce != null)
		{
			GameObject.DestroyImmediate(m_instatnce.gameObject);
			m_instatnce = null;
		}
		string layerName = "base/ui_loadinglayer";
		string path = UIController.getUIPath(layerName);
		UnityEngine.Object label = AssetsManager.Load(path);
		GameObject gameObject = Instantiate(label) as GameObject;
		gameObject.name = "ui_loadingLayer";
        Transform descTranform = gameObject.transform.FindChild("Anchor_Center");
        descTranform.gameObject.SetActive(false);

        m_instatnce = gameObject;
	}
    
    
    public static void hide()
    {
        if (m_instatnce != null)
        {
            GameObject.DestroyImmediate(m_instatnce);
            m_instatnce = null;
        }
    }

    /// <summary>
    /// Clears the static reference when the overlay is destroyed some other way, for example by a
    /// scene change, so hide does not touch a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        m_instatnce = null;
    }
}
