using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LuaInterface;

public class AssetsManager {

    [NoToLua]
    public static bool ASSETDEBUG = true;
    [NoToLua]
    public static string PackageName = "package.assetbundle";
    [NoToLua]
    public static string KeyName    = "bundleKey.json";
    [NoToLua]
    public static string ExtraDir   = "extra";
    [NoToLua]
    public static string WritePath = Application.persistentDataPath;

    protected static AssetBundle m_bundle = null;

    private static Dictionary<string, AssetBundle> m_bundles = new Dictionary<string, AssetBundle>();

    public static Object Load(string path) {
        Object res = null;
        string asset = string.Empty;
        if (asset == string.Empty) {
            res = Resources.Load(path);
        }
        else{
            res = m_bundle.Load(asset);
        }
        return res;
    }

    public static void removeUnusedAssets()
    {
		Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Applies a BsDiff patch to oldFile and writes the result to newFile. All three names are
    /// taken relative to WritePath. A missing file is logged and thrown on to the caller; a
    /// missing patch leaves no newFile behind.
    /// </summary>
    public static void buildPatch(string oldFile, string newFile, string patchFile)
    {
        oldFile = string.Format("{0}/{1}", WritePath, oldFile);
        newFile = string.Format("{0}/{1}", WritePath, newFile);
        patchFile = string.Format("{0}/{1}", WritePath, patchFile);

        try
        {
            using (FileStream input = new FileStream(oldFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream output = new FileStream(newFile, FileMode.Create))
            {
                BsDiff.BinaryPatchUtility.Apply(input,
                    () => { return new FileStream(patchFile, FileMode.Open, FileAccess.Read, FileShare.Read); }, output);
            }
        }
        catch (FileNotFoundException e)
        {
            Debug.LogError(e);
            // With oldFile there, newFile was created before the patch was found missing.
            if (File.Exists(oldFile))
            {
                File.Delete(newFile);
            }
            throw;
        }
    }

}
