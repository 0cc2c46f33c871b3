/*
 * Stores two version numbers in a DES-encrypted text file in the localdata folder under the Lua
 * path. The constructor reads, decrypts and parses the file; Save writes the current fields back
 * as "PackageVersion:x|ResVersion:y". A missing, unreadable or malformed file leaves
 * PackageVersion 0 and ResVersion 100.
 */
using System;
using System.IO;
using System.Text;
using SimpleFramework;
using UnityEngine;

public class VersionInfo
{
    public int PackageVersion;
    public int ResVersion;

    public VersionInfo()
    {
        string content = readFile();
        parse(content);
    }

    public void Save()
    {
        writeFile();
    }

    private string readFile()
    {
        string content = string.Empty;

        string fullFileName = getFileFullPath();

        try
        {
            if (File.Exists(fullFileName))
            {
                byte[] encData = File.ReadAllBytes(fullFileName);
                encData = EncryptPatch.DecryptDES(encData);
                content = Encoding.UTF8.GetString(encData);
            }
        }
        catch (Exception)
        {
            // A failed read or decrypt deletes the file. parse then receives empty content and
            // sets the defaults again.
            PackageVersion = 0;
            ResVersion = 100;
            if (File.Exists(fullFileName))
            {
                File.Delete(fullFileName);
            }
        }

        return content;
    }

    private void writeFile()
    {
        string fullFileName = getFileFullPath();

        string data = string.Format("PackageVersion:{0}|ResVersion:{1}",
PackageVersion, ResVersion);

        byte[] rawData = Encoding.UTF8.GetBytes(data);
        rawData = EncryptPatch.EncryptDES(rawData);

        File.WriteAllBytes(fullFileName, rawData);
    }

    private void parse(string content)
    {
        PackageVersion = 0;
        ResVersion = 100;

        try
        {
            if (!string.IsNullOrEmpty(content))
            {
                // Trace: "PackageVersion:3|ResVersion:105" splits into two items, and splitting
                // each on ':' gives 3 and 105.
                string[] allItems = content.Split(new char[] { '|' });

                foreach (string item in allItems)
                {
                    // Items are matched by substring, and an item containing neither name is
                    // ignored.
                    if (item.Contains("PackageVersion"))
                    {
                        string[] parts = item.Split(new char[] { ':' });
                        // An item with no ':' makes parts[1] throw, and the catch then resets
                        // both fields to their defaults.
                        PackageVersion = Util.Int(parts[1]);
                    }
                    else if (item.Contains("ResVersion"))
                    {
                        string[] parts = item.Split(new char[] { ':' });
                        ResVersion = Util.Int(parts[1]);
                    }
                }
            }
        }
        catch (Exception)
        {
            PackageVersion = 0;
            ResVersion = 100;
            Debug.LogWarning("Don't worry!");

        }
    }

    private string getFileFullPath()
    {
        string folder = Util.LuaPath() + "localdata";

        // The folder is created on demand so that WriteAllBytes has a directory to write into.
        if (Directory.Exists(folder) == false)
            Util.createDirectory(folder);

        string fullFileName = Path.Combine(folder, "localdataplayer.lua");
        // With MD5FileName on, any file under the plain name is deleted and the hashed name from
        // Util.md5FileName is used, so reading and writing both use the hashed name.
        if (AppConst.MD5FileName)
        {
            if (File.Exists(fullFileName))
            {
                File.Delete(fullFileName);
            }
            fullFileName = Util.md5FileName(fullFileName);
        }

        return fullFileName;
    }
} 
