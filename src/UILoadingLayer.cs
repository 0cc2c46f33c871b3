/*
 * Keeps a single loading layer in the static m_instance. show and ShowMask each destroy any
 * current layer before creating a new one from the same prefab, and hide destroys it. show can
 * turn on the description label, while ShowMask hides the whole centre anchor and leaves the rest
 * of the prefab visible. When a layer's component is destroyed, OnDestroy clears the static
 * reference, so later calls do not reach a destroyed object.
 */
using System;
using UnityEngine;


public class UILoadingLayer : UIBase
{
    protected static GameObject m_instance = null;

    public static void show(bool showDesc = false)
    {
        if (m_instance != null)
        {
            GameObject.DestroyImmediate(m_instance.gameObject);
            m_instance = null;
        }
		string layerName = "base/ui_loadinglayer";
		string path = UIController.getUIPath(layerName);
        UnityEngine.Object prefab = AssetsManager.Load(path);
        GameObject layer = Instantiate(prefab) as GameObject;
        layer.name = "ui_loadingLayer";
        if (showDesc)
        {
            Transform descTransform = layer.transform.FindChild("Anchor_Center/Label_desc");
            descTransform.gameObject.SetActive(showDesc);
            
        }

        m_instance = layer;
    }

	public static void ShowMask()
	{
		if (m_instance != null)
		{
			GameObject.DestroyImmediate(m_instance.gameObject);
			m_instance = null;
		}
		string layerName = "base/ui_loadinglayer";
		string path = UIController.getUIPath(layerName);
		UnityEngine.Object prefab = AssetsManager.Load(path);
		GameObject layer = Instantiate(prefab) as GameObject;
		layer.name = "ui_loadingLayer";
        Transform descTransform = layer.transform.FindChild("Anchor_Center");
        descTransform.gameObject.SetActive(false);

        m_instance = layer;
	}
    
    
    public static void hide()
    {
        if (m_instance != null)
        {
            GameObject.DestroyImmediate(m_instance);
            m_instance = null;
        }
    }

    void OnDestroy()
    {
        m_instance = null;
    }
}
