//-------------------------
//  lua脚本与本地数据存取
//-------------------------
using UnityEngine;
using LuaInterface;
using System.Xml;
using System.IO; 
using SimpleFramework;

/// <summary>
/// Keeps local data as XML in one encrypted file under the Lua path. Each Lua table is stored under
/// a key element, built per app and per device, that holds one data element. haveKey, saveData and
/// readData each create a fresh DataDoc, call readFile3 or writeFile3, then clear it again, and the
/// private file methods expect DataDoc to be set.
/// </summary>
public class LocalDataManager
{
	[NoToLua]
	public static XmlDocument	DataDoc;

	[NoToLua]
	public static string 		m_fileName	= "localdata.lua";
	private static string		m_filePath 	= string.Empty;
	
	[NoToLua]
	public static void saveData(LocalDataBase data)
	{
	}

	[NoToLua]
	public static bool readData(ref LocalDataBase data)
	{
		return false;
	}


    public static bool haveKey(string key)
    {
	    key = getRealKey(key);
		
        bool b = false;
        DataDoc = new XmlDocument();
        // 使用容错版 
        System.Xml.XmlElement ret = LocalDataManager.readFile3(key);
        if (ret != null)
        {
            b = true;
        }
		
        DataDoc = null;
	    return b;
    }
	
	
	/// <summary>
	/// For example, with app name "doulong", device id D and key "mission", the result is
	/// unity_doulong_D_mission; for "happyrun" the app name is left out. The result is used as an
	/// element name and as the XPath in SelectSingleNode, so it must be a valid XML name.
	/// </summary>
	private static string getRealKey(string key)
	{
		string str = string.Empty;
        if (SimpleFramework.AppConst.AppName == "happyrun")
        {
            str = string.Format("unity_{0}_{1}", SystemManager.DeviceIdentifier, key);
        }
        else
        {
            str = string.Format("unity_{0}_{1}_{2}", SimpleFramework.AppConst.AppName, SystemManager.DeviceIdentifier, key);
        }
		return str;
	}
	

	//----------------------------------------
	//  Value格式：
	//		<data></data>
	//	key格式：
	//		<key1/>
	//	整体格式
	//		<key1>
	//			<data></data>
	//		</key>
	//----------------------------------------
	[NoToLua]
	private static void writeFile3(string key, XmlElement value)
	{
		// The directory is resolved once and cached in m_filePath, a cache readFile3 shares.
		if (m_filePath == string.Empty) 
		{
			m_filePath = Util.LuaPath() + "localdata";
			if (!Directory.Exists(m_filePath))
			{
				Util.createDirectory(m_filePath);
			}
		}
		string fullPath = Path.Combine(m_filePath, m_fileName);
		// Reads and writes both pass the path through Util.md5FileName when this flag is on, so
		// they open the same file.
		if (AppConst.MD5FileName)
		{
			fullPath = Util.md5FileName(fullPath);
		}
        XmlDocument doc = DataDoc;
        doc.XmlResolver = null;
		//---------------------------
		//  解密文件
		//	加密文件 保存
		//---------------------------
		if (File.Exists(fullPath))
		{
			// The file on disk is decrypted in place before loading, so doc.Load sees plain XML.
			unlockFile(fullPath);
			doc.Load(fullPath);
		}

		//---------------------------
		//  原有文件有数据/没数据
		//	走相同流程
		//---------------------------
		XmlElement root = doc.DocumentElement as XmlElement;
		if (root == null)
		{
			root = XmlHelper.createElement(doc, "datastore");
			doc.AppendChild(root);
		}
		
		XmlNode node = root.SelectSingleNode(key);
		//----------------------------
		//  有key，走替换
		//  无key，走添加
		//----------------------------
		if (node == null)
		{
			node = XmlHelper.createElement(doc, key);
			root.AppendChild(node);
            node.AppendChild(value);
		}
		else
		{
			// 这里 node 和 key 是同名的node，node应该只有一个子节点（就是要更新的<data></data>）
			XmlNode data = node.FirstChild;
			// Replacing only the first child keeps the key element where it is; any other children
			// are left as they were.
			node.ReplaceChild(value, data);
		}
		
		doc.Save (fullPath); 
		// Save writes plain XML, then lockFile reads it back and encrypts it in place, so the file
		// at rest is encrypted.
		lockFile(fullPath);
	}
	
	[NoToLua]
    private static XmlElement readFile3(string key)
	{
		if (m_filePath == string.Empty) 
		{
			m_filePath = Util.LuaPath() + "localdata";
			if (!Directory.Exists(m_filePath))
			{
				Util.createDirectory(m_filePath);
			}
		}
		string fullPath = Path.Combine(m_filePath, m_fileName);
		if (AppConst.MD5FileName)
		{
			fullPath = Util.md5FileName(fullPath);
		}
		// No file yet means no stored key; null is returned and no file is created.
		if(!File.Exists(fullPath))
		{
            return null;
		}
		
		unlockFile(fullPath);
        XmlDocument doc = DataDoc;
        doc.XmlResolver = null;
		doc.Load(fullPath);
		// The file is encrypted again right after loading, while doc keeps the plain XML in memory
		// for the lookup below.
		lockFile(fullPath);
		
		//------------------------
		//  获取keyNode节点并返回
		//------------------------
		XmlElement root 		=  doc.DocumentElement;
		XmlElement keyNode		= root.SelectSingleNode(key) as XmlElement;
		if (keyNode == null)
		{
            return null;
		}
		// The key's first child is the stored value; null is returned if that child is not an
		// element.
		XmlElement valueNode	= keyNode.FirstChild as XmlElement;
        return valueNode;
	}
	
	[NoToLua]
	private static void unlockFile(string fullPath)
	{
		byte[] bytes	= File.ReadAllBytes(fullPath);
		byte[] original	= EncryptPatch.DecryptDES(bytes);
		File.WriteAllBytes(fullPath, original);
	}
	
	[NoToLua]
	private static void lockFile(string fullPath)
	{
		byte[] bytes	= File.ReadAllBytes(fullPath);
		byte[] encrypt	= EncryptPatch.EncryptDES(bytes);
		File.WriteAllBytes(fullPath, encrypt);
	}
	
	//----------------------------------------
	// lua保存数据
	// xml应该为 <tablename><key><data></data></key></tablename>
	//----------------------------------------
	public static void saveData(LuaTable table, string tablename)
	{
		string key = tablename;
		key = getRealKey(key);

        // writeFile3 loads the existing file into DataDoc, so it must be set before the write and
        // is cleared afterwards.
        DataDoc = new XmlDocument();
		
        XmlElement value = LuaTableHelper.ToXml(table, tablename);
		LocalDataManager.writeFile3(key, value);
		
        DataDoc = null;
	}
	
	public static bool readData(LuaTable table, string tablename)
	{
		string key = tablename;
		key = getRealKey(key);
		
        bool b = false;
        DataDoc = new XmlDocument();
        // 使用容错版 
        System.Xml.XmlElement value = LocalDataManager.readFile3(key);
        if (value != null)
        {
            // The stored value is copied into the given table; when false is returned, nothing was
            // stored and the table is left unchanged.
            LuaTableHelper.ToLua(value, table);
            
            b = true;
        }
		
        DataDoc = null;
        return b;
	}
	
	
}
