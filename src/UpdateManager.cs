/*
 * Runs the startup online check as a chain of callbacks: connect, send the package signature,
 * optionally ask for the gift-UI switch, then check the app version. Each reply arrives in
 * NetworkCallback, which sends the next request. The signature reply sets bDisableGame and is
 * stored DES-encrypted in basedata.bin under the external data path; without a network that file
 * is read back instead. Every path ends in checkUpdateFinish, which posts Msg_CheckUpdate so
 * LuaLoader moves on to login, except a forced update, which opens the download page and then
 * quits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using LuaInterface;
using SimpleFramework;
using SimpleFramework.Manager;
using UnityEngine;

public class UpdateManager
{
	/// <summary>
	/// Set to 1 when the signature check fails, online or offline, and 0 otherwise.
	/// </summary>
	public static int bDisableGame = 0;
	
	/// <summary>
	/// Set to 1 once a forced update is accepted.
	/// </summary>
	public static int bUpdateGame = 0;

	/// <summary>
	/// Shared with LuaLoader, which creates and saves it in checkNewPackage.
	/// </summary>
	public static VersionInfo versioninfo;
	
	private static Dictionary<String, int> jt;
	
	/// <summary>
	/// {0} is filled with the channel name from config.
	/// </summary>
	public static string PackageDownUrl = "http://download.example/packages/package_{0}.apk";
	
	public static void startCheckUpdate()
	{
		connectNetwork();
	}
	
	static void connectNetwork()
	{
		// Without a network, the stored signature file decides bDisableGame and the check ends at
		// once.
		bool bNetwork = SystemManager.isNetworkAvailable();
		if(bNetwork)
		{
			NetworkManager.getInstance().ConnectNetwork(connectCallback);
		}
		else
		{
			readLocalPackagesign();
			
			checkUpdateFinish(false);
		}
	}
	
	static void connectCallback(int ret)
	{
		// Only 1 means connected. -1 and -2 are logged, and any failure ends the check without
		// touching bDisableGame.
		if(ret == 1)	// 连接成功
		{
			Debug.Log("网络连接成功！");

			sendPackageSign();
		}
		else
		{
			checkUpdateFinish(false);

			if(ret == -1)	// 超时
			{
				Debug.Log("网络连接超时！");
			}
			else if(ret == -2)	// 连接出错
			{
				Debug.Log("网络连接失败！");
			}
		}
	}

	////网络检查 服务器数据
	////检查签名
	static void sendPackageSign()
	{
		// The request carries the configured channel and the signature of the installed package.
		// The reply comes back to NetworkCallback as PackageSign.
		string channel = LuaManager.getConfigData("umengchannel");
		string packageName = LuaManager.getConfigData("packageName");
		string sign = SystemManager.getAPKSignature(packageName);
		
		string strProto = "PackageSign";
		Debug.Log(string.Format("sendPackageSign = {0},{1}", channel, sign));
		
		int protoNum = LuaManager.getProtoId(strProto);
		byte[] buffer = LuaManager.getLuaSendData(strProto, channel, sign);
		
		NetworkManager.getInstance().SendMessage(protoNum, buffer, NetworkCallback);
	}

	////检查礼包开关
	//// 检查版本 
	static void sendCheckGiftSwitch()
	{
		// The gift switch is requested only when config has a bGiftUI key; otherwise the chain
		// goes straight to the version check.
		bool hasKey = LuaManager.ConfigHaveKey("bGiftUI");
		if(!hasKey)
		{
			sendCheckVersion();
		}
		else
		{
			string channel = LuaManager.getConfigData("umengchannel");
			Debug.Log(string.Format("send GiftSwitch msg = {0}", channel));

			string strProto = "GiftSwitch";
			int protoNum = LuaManager.getProtoId(strProto);
			byte[] buffer = LuaManager.getLuaSendData(strProto, channel);
			
			NetworkManager.getInstance().SendMessage(protoNum, buffer, NetworkCallback);
		}
	}

	//// 检查版本 
	static void sendCheckVersion()
	{
		string channel = LuaManager.getConfigData("umengchannel");
		string version = SystemManager.getAppVersion();
		
		string strProto = "CheckVersion";
		Debug.Log(string.Format("send version msg = {0},{1}", channel, version));
		
		int protoNum = LuaManager.getProtoId(strProto);
		byte[] buffer = LuaManager.getLuaSendData(strProto, channel, version);
		
		NetworkManager.getInstance().SendMessage(protoNum, buffer, NetworkCallback);
	}
	
	/// <summary>
	/// Decodes the reply through the Lua protocol tables and moves the chain on according to the
	/// proto name.
	/// </summary>
	static void NetworkCallback(int protoNum, byte[] data)
	{
		string proto = LuaManager.getProtoName(protoNum);
		LuaTable receive = LuaManager.getLuaReceiveData(proto, data);
		
		switch(proto)
		{
		case "PackageSign":
			LuaTable table = (LuaTable)receive["res"];
			bool succeed = Util.Bool(table["succeed"]);
			if(succeed)
			{
				bDisableGame = 0;
			}
			else
			{
				bDisableGame = 1;
			}
			
			// The server's list of accepted signatures for this channel is saved for later offline
			// checks, whatever the result.
			LuaTable signArray = (LuaTable)receive["sign"];
			int signNum = LuaManager.getTableArrayCount(signArray);
			List<string> signList = new List<string>();
			for(int i = 1;i <= signNum;++i)
			{
				object luaObj = signArray[i];
				string signStr = luaObj.ToString();
				signList.Add(signStr);
			}
			
			writeLocalPackagesign(signList);
			
			sendCheckGiftSwitch();
			break;
		case "GiftSwitch":
			LuaTable tableGift = (LuaTable)receive["res"];
			bool succeedGift = Util.Bool(tableGift["succeed"]);
			// A nonzero state turns the gift UI on and zero turns it off. The value is both saved
			// in local Lua data and applied to the live config table. A failed reply leaves both
			// as they were.
			if(succeedGift)
			{
				int giftState = Util.Int(receive["giftstate"]);
				LuaManager.callFunction("localdata/localsystemdata", "LocalSystemData.SetValue", "bGiftUI", giftState);
				LuaManager.callFunction("localdata/localsystemdata", "LocalSystemData.Save");

				LuaTable tableConfig = (LuaTable)LuaManager.callFunction("main", "getConfigTable")[0];
				if(giftState != 0)
				{
					tableConfig["bGiftUI"] = true;
				}
				else if(giftState == 0)
				{
					tableConfig["bGiftUI"] = false;
				}
			}

			sendCheckVersion();
			break;
		case "CheckVersion":
			// This is the last step, so the connection is closed before the reply is handled.
			NetworkManager.getInstance().CloseNetwork();

			LuaTable tableVersion = (LuaTable)receive["res"];
			bool succeedVersion = Util.Bool(tableVersion["succeed"]);
			if(succeedVersion)
			{
				checkUpdateFinish(true);
			}
			else
			{
				string version = SystemManager.getAppVersion();
				// extra 1 offers an optional update, 2 forces one with a single button, and any
				// other value carries on as if up to date.
				int update = Util.Int(tableVersion["extra"]);
				
				Debug.Log(string.Format("network check version info = {0},{1}", version, update));
				if(update == 1)
				{
					UIMessagebox.Show("亲，有新版本喔！更多好玩的闯关冒险，想挑战吗？", "更  新", "稍  后");
					UIMessagebox.setCallBack(OptionUpdate);
				}
				else if(update == 2)
				{
					UIMessagebox.Show("亲，有新版本喔！更多好玩的内容，点击更新吧。", "更  新", "稍  后");
					UIMessagebox.setButtonNum(1);
					UIMessagebox.setCallBack(ForceUpdate);
				}
				else
				{
					checkUpdateFinish(true);
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Decides bDisableGame offline from basedata.bin, whose decrypted text has the form
	/// device:chanA,sig1,sig2|chanB,sig3. A missing directory or file allows the game, and a file
	/// stamped with another device disables it. If this channel has an entry, the current signature
	/// must be in it; a channel with no entry is allowed. Any decrypt or parse failure disables the
	/// game.
	/// </summary>
	static void readLocalPackagesign()
	{
		string writePath = SystemManager.getExternDataPath();
		writePath = Path.Combine(writePath, AppConst.AppMark);
		if (!Directory.Exists(writePath))
		{
			Directory.CreateDirectory(writePath);
			
			bDisableGame = 0;
			
			return;
		}
	
		string fname = Path.Combine(writePath, "basedata.bin");
		if(!File.Exists(fname))
		{
			bDisableGame = 0;
		}
		else
		{
			try
			{
				string channel = LuaManager.getConfigData("umengchannel");
				string packName = LuaManager.getConfigData("packageName");
				string sign = SystemManager.getAPKSignature(packName);
				
				byte[] fbytes = File.ReadAllBytes(fname);
				fbytes = EncryptPatch.DecryptDES(fbytes);
				
				string tempData = Encoding.UTF8.GetString(fbytes);
				bool bBeforeData = false;
				string[] signs = tempData.Split(':');
				if(signs[0] != SystemManager.DeviceIdentifier)
				{
					bDisableGame = 1;
					
					return;
				}
				string[] signaccounts = signs[1].Split('|');
				Dictionary<string, int> remoteSignTable = new Dictionary<string, int>(); // 远程签名表
				for(int i = 0; i < signaccounts.Length; i++)
				{
					string acc = signaccounts[i];
					string[] acAndSign = acc.Split(',');
					// Only the first entry for the channel is used. With channel c1 and entries
					// c1,a,b|c2,x, the allowed set is {a, b}.
					if(acAndSign[0] == channel) // 找到符合渠道的签名
					{
						bBeforeData = true;
						for(int j = 1; j < acAndSign.Length; j++)
						{
							if(!remoteSignTable.ContainsKey(acAndSign[j]))
							{
								remoteSignTable.Add(acAndSign[j], 1);
							}
						}
						break;
					}
				}
				
				if(remoteSignTable.ContainsKey(sign))
				{
					bDisableGame = 0;
				}
				else if(!bBeforeData)
				{
					bDisableGame = 0;
				}
				else
				{
					bDisableGame = 1;
				}
			}
			catch(Exception e)
			{
				bDisableGame = 1;
				Debug.LogException(e);
			}
		}
	}

	/// <summary>
	/// Rewrites basedata.bin stamped with the current device id. Entries for other channels are
	/// kept from the old file, and this channel's entry is replaced with the new list. Old text
	/// id:c1,a|c2,b with channel c1 and new list [x, y] becomes id:c2,b|c1,x,y.
	/// </summary>
	static void writeLocalPackagesign(List<string> signs)
	{
		string writePath = SystemManager.getExternDataPath();
		writePath = Path.Combine(writePath, AppConst.AppMark);
		if (!Directory.Exists(writePath))
		{
			Directory.CreateDirectory(writePath);
		}
		
		string fname = Path.Combine(writePath, "basedata.bin");
		
		byte[] fbytes = null;
		if(File.Exists(fname))
		{
			fbytes = File.ReadAllBytes(fname);
			fbytes = EncryptPatch.DecryptDES(fbytes);
		}
		
		string storeChannel = LuaManager.getConfigData("umengchannel");
		string originData = string.Empty;
		string enscript = string.Empty;
		// 如果自有签名信息，保存之前的签名信息
		if(fbytes != null)
		{
			originData = Encoding.UTF8.GetString(fbytes);
			
			string[] originParts = originData.Split(':');
			string[] signaccounts = originParts[1].Split('|');
			List<string> temp = new List<string>();
			for(int i = 0; i < signaccounts.Length; i++)
			{
				string acc = signaccounts[i];
				string[] acAndSign = acc.Split(',');
				// 过滤相同渠道
				if(acAndSign[0] != storeChannel)
				{
					temp.Add(acc);
				}
			}
			enscript = SystemManager.DeviceIdentifier+":";
			for(int i = 0; i < temp.Count; i++)
			{
				enscript += temp[i];
				enscript += "|";
			}
		}
		
		// Covers a missing or undecryptable old file, where nothing was carried over.
		if(enscript == string.Empty)
		{
			enscript = SystemManager.DeviceIdentifier+":";
		}
		
		enscript += storeChannel;	// 写入渠道
		foreach(string signTmp in signs)
		{
			enscript += string.Format(",{0}", signTmp);
		}
		
		fbytes = Encoding.UTF8.GetBytes(enscript);
		fbytes = EncryptPatch.EncryptDES(fbytes);
		File.WriteAllBytes(fname, fbytes);
	}
	
	static void checkUpdateFinish(bool bNetwork)
	{
		// 放在该处，休眠的LuaLoader可以继续往下走
		UNotificationCenter.sharedNotificationCenter().postNotification("Msg_CheckUpdate");
	}
	
	/// <summary>
	/// Button 0 opens the channel's download page, and either button then lets startup continue.
	/// </summary>
	static bool OptionUpdate(int buttonIndex)
	{
		if(buttonIndex == 0)	// 更新
		{
			string channel = LuaManager.getConfigData("umengchannel");
			string url = string.Format(PackageDownUrl, channel);
			SystemManager.openWebpage(url);
		}
		checkUpdateFinish(false);
		
		return true;
	}
	
	/// <summary>
	/// checkUpdateFinish is never reached on this path, so login does not start; the only way on is
	/// the one-button notice that quits.
	/// </summary>
	static bool ForceUpdate(int buttonIndex)
	{
		bUpdateGame = 1;
		
		string channel = LuaManager.getConfigData("umengchannel");
		string url = string.Format(PackageDownUrl, channel);
		SystemManager.openWebpage(url);
		
		UIMessagebox.Show("正在更新中，请退出游戏。", "好", string.Empty);
        UIMessagebox.setButtonNum(1);
		UIMessagebox.setCallBack(QuitGame);
		
		return false;
	}
	
	// 退出游戏
	static bool QuitGame(int buttonIndex)
	{
		SystemManager.Quit();
		return true;
	}
}
