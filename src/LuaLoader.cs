/*
 * Boots the Lua layer from a persistent Unity object. It indexes the assembly's types by short
 * name, writes the bundled Lua scripts to the writable Lua path when they are missing or the app
 * version changed, and runs them. Start schedules a network time request and then CopyLua, which
 * writes the full script list and runs main. The update check starts once both the IAP-init
 * message and CopyLua have happened, and whichever comes second triggers it; the later
 * Msg_CheckUpdate message starts login.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine.UI;
using System.Reflection;
using Assets.Script.Frame.Extern;
using Assets.Script.Game;
using SimpleFramework;

public class LuaLoader : UIBase
{
	/// <summary>
	/// Keyed by Type.Name without the namespace, so types that share a short name overwrite each
	/// other and the last one enumerated stays.
	/// </summary>
	protected Dictionary<string, Type> m_types;	//用于反射crc中类型
	/// <summary>
	/// MsgCallback and CopyLua set these two flags, so startCheckUpdate runs after both steps
	/// whatever order they finish in.
	/// </summary>
	private bool bSDKInit = false;
	private bool bLuaInit = false;
	List<string> files = new List<string>();
	
	void Awake()
	{
		Application.targetFrameRate = 60;
		DontDestroyOnLoad(this);
		m_types = new Dictionary<string, Type>();
		foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
		{
			m_types[type.Name] = type;
		}
		// LuaManager must exist before InitLuaLoader, which runs filelist and config through it.
		LuaManager.newInstance();
		InitLuaLoader();

		base.Awake();

		VersionInfo versioninfo = new VersionInfo();
		versioninfo.Save();
	}
	
	/// <summary>
	/// True while the scripts must be written out again. InitLuaLoader decides it, and CopyLua
	/// clears it after writing.
	/// </summary>
	public static bool bUnzipLua = true;
	
	// 初始化
	void Start()
	{
		// 将lua code绑定到c#
		Invoke("CopyLua", 1.2f);
		// CopyLua is scheduled for 1.2 s, after this network time request at 0.2 s.
		Invoke("requestTime", 0.2f);

		// 设置设备唯一标示
		SystemManager.DeviceIdentifier = PluginUmeng.getDeviceIdentifier();
		print("lualoader identifier = " + SystemManager.DeviceIdentifier);
		PluginUmeng.StartAnalytics();

		UNotificationCenter.sharedNotificationCenter().addObserver("Msg_IAPInitFinish", MsgCallback);
		
		UNotificationCenter.sharedNotificationCenter().addObserver("Msg_CheckUpdate", MsgCallback);
		base.Start();
	}
	
	// 消息回调
	public void MsgCallback(string msg, params object[] param)
	{
		print("LuaLoader MsgCallback = " + msg);
		
		// Whichever of this message and CopyLua comes second starts the update check.
		if (msg == "Msg_IAPInitFinish")
		{
			if (bLuaInit)
			{
				UpdateManager.startCheckUpdate();
			}
			
			bSDKInit = true;
		}
		else if (msg == "Msg_CheckUpdate")
		{
			// 登录
			LoginSDK();
		}
	}
	
	// 销毁释放
	void OnDestroy()
	{
		UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_IAPInitFinish", MsgCallback);
		UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_CheckUpdate", MsgCallback);

		base.OnDestroy();
		LuaManager.Instance.Destroy();
		print("LuaLoader OnDestroy!");
	}
	
	void requestTime()
	{
		DateManager.requestNetworkTime(UIHome.NetTimeCallback);
	}
	
	// 初始化LuaScript
	void InitLuaLoader()
	{
		// A missing Lua directory forces extraction. An existing one is reused unless
		// checkNewPackage reports a changed app version.
		string luaPath = Util.LuaPath();
		if(!Directory.Exists(luaPath))
		{
			bUnzipLua = true;
		}
		else
		{
			bUnzipLua = false;
		}
		print("LuaLoader InitLuaLoader = " + bUnzipLua);
		
		int res = checkNewPackage();
		if(res != 0)
		{
			bUnzipLua = true;
		}
		
		if(bUnzipLua)
		{
			Util.createDirectory(luaPath);
			Util.createDirectory(luaPath + "/config");
			Util.createDirectory(luaPath + "/ui/enterloading");
			Util.createDirectory(luaPath + "/ui/guide");
			Util.createDirectory(luaPath + "/localdata");

			string[] preLoads = {
				"filelist",
				"config/config",
				"localdata/localsystemdata",
				"ui/enterloading/enterloading",
				"ui/guide/guide"
			};
			
			// Only the scripts needed before CopyLua are written here. filelist supplies the list
			// CopyLua walks, and config runs at the end of this method. With MD5 names on, the
			// asset is read under the md5FileName form, and both the plain-name and converted
			// target files are removed before the converted one is written.
			foreach(var preload in preLoads)
			{
				string filename = preload;
				if(AppConst.MD5FileName)
				{
					filename = Util.md5FileName(preload);
				}

				byte[] buffer = SystemManager.getAssetsByteData(string.Format("lua/{0}.lua", filename));
				string path = string.Format("{0}/{1}.lua", luaPath, preload);
				if(File.Exists(path))
				{
					File.Delete(path);
				}
				path = string.Format("{0}/{1}.lua", luaPath, filename);
				if(File.Exists(path))
				{
					File.Delete(path);
				}
				
				File.WriteAllBytes(path, buffer);
				print("refresh:" + preload);
			}
		}

		LuaManager.Instance.getMgr().DoFile("filelist");
		LuaManager.Instance.getMgr().DoFile("config/config");
	}
	
	/// <summary>
	/// Returns 1 and stores the new value when the stored package version differs from the app
	/// version, and 0 when they match. If the version string is not an integer, such as "1.2",
	/// int.Parse throws. The stored info is then reset to package 0 and resource 100, and 1 is
	/// returned, which forces extraction.
	/// </summary>
	int checkNewPackage()
	{
		int ret = 0;

		if (UpdateManager.versioninfo == null)
		{
			UpdateManager.versioninfo = new VersionInfo();
		}
		
		try
		{
			int storePackage = UpdateManager.versioninfo.PackageVersion;

			string version = SystemManager.getAppVersion();
			print(string.Format("checkNewPackage:{0},{1}", storePackage, version));
			
			int interPackage = int.Parse(version);
			if(interPackage == storePackage)
			{
				ret = 0;
			}
			else
			{
				ret = 1;
				
				UpdateManager.versioninfo.PackageVersion = interPackage;
				UpdateManager.versioninfo.Save();
			}
		}
		catch (Exception)
		{
			UpdateManager.versioninfo.PackageVersion = 0;
			UpdateManager.versioninfo.ResVersion = 100;
			UpdateManager.versioninfo.Save();
			
			ret = 1;
		}
		
		return ret;
	}
	
	void CopyLua()
	{
		string luaPath = Util.LuaPath();
		print("InitLua = " + luaPath);
		if(bUnzipLua)
		{
			// FileList from the filelist script is walked as a 1-based Lua array.
			LuaTable table = LuaManager.Instance["filelist"].getTable("FileList");
			
			luaPath = luaPath.Replace("\\", "/");
			// A trailing slash is stripped so the joins below produce single separators.
			int pos = luaPath.Length;
			if(luaPath[pos-1] == '/')
			{
				luaPath = luaPath.Remove(pos-1);
			}

			int count = table.Count;
			for(int i = 1;i <= count;++i)
			{
				string pathname = table[i].ToString();
				
				// 获取文件name
				string lua = "lua/" + pathname + ".lua";
				if (AppConst.MD5FileName)
				{
					lua = Util.md5FileName(lua);
				}
				byte[] buffer = SystemManager.getAssetsByteData(lua);
				
				// 获取文件所在目录
				string filename = string.Empty;
				string directory = string.Empty;
				// A name like ui/guide/guide splits into folder ui/guide and file guide, and that
				// folder is created under luaPath. A name with no slash goes straight into
				// luaPath.
				if(pathname.Contains("/"))
				{
					int index = pathname.LastIndexOf("/");
					string folder = pathname.Substring(0, index);
					filename = pathname.Substring(index+1);
					directory = string.Format("{0}/{1}", luaPath, folder);
					
					Util.createDirectory(directory);
				}
				else
				{
					filename = pathname;
					directory = luaPath;
				}
				
				// 创建文件
				string path = string.Format("{0}/{1}.lua", directory, filename);
				if(File.Exists(path))
				{
					File.Delete(path);
				}
				
				// With MD5 names on, the target path goes through md5FileName as well. The
				// plain-name file is deleted first, so only the converted copy is left.
				if (AppConst.MD5FileName)
				{
					path = Util.md5FileName(path);
				}
				if(File.Exists(path))
				{
					File.Delete(path);
				}
				File.WriteAllBytes(path, buffer);
				
				print("refresh:" + filename);
			}

			bUnzipLua = false;
		}

		// Moves an existing local data file to its md5FileName form. This runs on every CopyLua
		// call, not only after extraction.
		if (AppConst.MD5FileName)
		{
			string dataFilename = Util.LuaPath() + "localdata/" + LocalDataManager.m_fileName;
			if(File.Exists(dataFilename))
			{
				FileInfo fi = new FileInfo(dataFilename);

				string hashedName = Util.md5FileName(dataFilename);
				fi.MoveTo(hashedName);
			}
		}
		
		// main runs only after every script is on disk. The update check then starts if the
		// IAP-init message came earlier.
		LuaManager.Instance.getMgr().DoFile("main");
		
		if (bSDKInit)
		{
			UpdateManager.startCheckUpdate();
		}
		
		bLuaInit = true;
	}
	
	// sdk login
	void LoginSDK()
	{
		IAPUserLogin.getInstance().Login(LoginCallback);
	}
	
	public void LoginCallback(IAPUserLogin.LoginRes state, Dictionary<string, string> info)
	{
		UNotificationCenter.sharedNotificationCenter().postNotification("Msg_LoginFinish");
	}
	
	/// <summary>
	/// Builds an object of the named type with its parameterless constructor. An unknown name
	/// throws KeyNotFoundException, which is logged, and null is returned.
	/// </summary>
	public ExternClass CreateInstance(string className)
	{
		try
		{
			Type classtype = m_types[className];
			Assembly assembly = classtype.Assembly;
			string classname = classtype.FullName;
			object para = assembly.CreateInstance(classname);
			
			ExternClass extern_class = new ExternClass(classtype, para);
			return extern_class;
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
		return null;
	}
	/// <summary>
	/// Wraps the type without an object, so only the CallStatic forms work on the result.
	/// </summary>
	public ExternClass CreateClass(string className)
	{
		try
		{
			Type classtype = m_types[className];
			ExternClass extern_class = new ExternClass(classtype);

			return extern_class;
		}catch(Exception e)
		{
			Debug.LogException(e);
		}
		return null;
	}
}
