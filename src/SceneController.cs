/*
 * Switches Unity scenes and carries a list of UI names across the switch. replaceScene stores the
 * names, frees unused assets, clears the UI stack and loads the scene by build index. NextUI then
 * hands the stored names out once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneController
{
    /// <summary>
    /// Scene ids for replaceScene: E_Game is the home scene, SCENE_BATTLE the run scene.
    /// </summary>
    public static class SceneType
    {
        public const int E_Game = 1;
        public const int SCENE_BATTLE = 2;
    }

    protected static List<string> m_nextUIs;
    [NoToLua]
    public static List<string> NextUI
    {
        // Returns a copy and then drops the stored list, so a second read returns null until
        // replaceScene stores new names. It also returns null when nothing was stored.
        get
        {
            List<string> list = null;
            if (m_nextUIs != null && m_nextUIs.Count > 0)
            {
                list = new List<string>();
                int count = m_nextUIs.Count;
                for (int i = 0; i < count; i++)
                {
                    list.Add(m_nextUIs[i]);
                }
                m_nextUIs.Clear();
                m_nextUIs = null;

            }
            return list;
        }
    }

    public static void replaceScene(int sceneId, params object[] nextuis)
    {
        // Without extra arguments, any earlier list is kept. Each argument is cast to string, and
        // a non-string argument throws InvalidCastException.
        if (nextuis != null && nextuis.Length > 0)
        {
            m_nextUIs = new List<string>();

            int length = nextuis.Length;
            for (int i = 0; i < length; i++)
            {
                m_nextUIs.Add((string)nextuis[i]);
            }

        }

        // 释放无用的资源
        Resources.UnloadUnusedAssets();
        UIController.clear();

        // sceneId is used as a build index, matching the SceneType constants.
        Application.LoadLevel(sceneId);
    }

};
