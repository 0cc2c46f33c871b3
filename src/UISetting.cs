/*
 * Drives the settings panel: it toggles the sound and shake switches, shows a user id when
 * configured, and lets the player ask the server for the result of a locally stored bill. A bill
 * query runs as a chain: a button click checks the network and opens a connection, then a
 * BillResult request is sent from the stored bill info. The reply either removes that bill and
 * grants its drop, or shows a failure tip. The bill id and drop id are captured when the request
 * is sent and reused when the reply arrives.
 */
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using SimpleFramework.Manager;
using UnityEngine;

public class UISetting : UIBase {
	protected bool bSoundOpen;
	protected bool bShakeOpen;
	public GameObject mSoundBg;
	public GameObject mShakeBg;
	
	private string mBillId;
	private int mDropId;
	/// <summary>
	/// 1 while a BillResult request awaits its reply, 0 otherwise; MsgCallback reads it to decide
	/// whether a network error shows the timeout tip.
	/// </summary>
	private int mBillRequesting;
	
	private void Start(){
		// The setters return early when the value equals the current flag, which starts false, so
		// a disabled sound setting leaves the sprite and SoundManager untouched here.
		setSoundButtonState(SoundManager.SoundEnable);
		setShakeButtonState(true);
		
		setShowUserId();
		
		long secs = DateManager.getInstance().getTotalSeconds();
		// Refreshes the stored bill list with the current total seconds before refreshView reads
		// the bill count from it.
		LuaManager.callFunction("localdata/localsystemdata","LocalBillInfo.refreshBilllist",secs);
		
		mBillId = string.Empty;
		mDropId = 0;
		mBillRequesting = 0;
		
		refreshView();

		// Paired with the removal in OnDestroy using the same callback, so the two must stay
		// matched.
		UNotificationCenter.sharedNotificationCenter().addObserver("Msg_NetworkError",MsgCallback);
	}
	
	private void OnDestroy(){
		UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_NetworkError",MsgCallback);
	}
	
	private void refreshView() {
		List<GameObject> buttonList = new List<GameObject>();
		
		GameObject goDingdan = transform.FindChild("Anchor_center/Sprite_bg1/Button_dingdan").gameObject;
		GameObject goMore = transform.FindChild("Anchor_center/Sprite_bg1/Button_more").gameObject;
		
		int billCount = Util.Int(LuaManager.callFunctionWithOneParam("localdata/localsystemdata", "LocalBillInfo.getBillCount"));
		if(billCount > 0){
			buttonList.Add(goDingdan);
		}else{
			goDingdan.SetActive(false);
		}
		
		if(LuaManager.ConfigHaveKey("bMoreGame")){
			buttonList.Add(goMore);
		}else{
			goMore.SetActive(false);
		}
		
		// Centres a lone visible button horizontally; for example, one pending bill and no
		// bMoreGame key leaves only the order button, moved to x = 0, while with both or neither
		// shown positions stay as placed.
		if(buttonList.Count == 1){
			Vector3 pos = buttonList[0].transform.localPosition;
			pos.x = 0f;
			buttonList[0].transform.localPosition = pos;
		}
	}
	
	private void setSoundButtonState(bool state) {
		
		if(state == bSoundOpen){
			return;
		}
		bSoundOpen = state;
		UISprite sprite = mSoundBg.GetComponent<UISprite>();
		
		if(state){
			sprite.spriteName = "setting_frame2";
		}else{
			sprite.spriteName = "setting_frame1";
		}
		SoundManager.Instance.setSoundState(state);
	}
	
	private void setShakeButtonState(bool state) {
		
		if(state == bShakeOpen){
			return;
		}
		
		bShakeOpen = state;
		UISprite sprite = mShakeBg.GetComponent<UISprite>();
		
		if(state){
			sprite.spriteName = "setting_frame2";
		}else{
			sprite.spriteName = "setting_frame1";
		}
	}
	
	private void setShowUserId(){
		bool result = LuaManager.ConfigHaveKey("bShowUserId");
		if(result){
			Transform t = transform.FindChild("Anchor_center/Sprite_bg1/Label_userid");
			t.gameObject.SetActive(true);
			var uid = IAPUserLogin.getLoginInfo("user_id");
			t.GetComponent<UILabel>().text = "用户ID：" + uid;
		}
	}
	
    public override void onButtonClick(GameObject button) {
		print(button.name);
		
		if(button.name == "Button_close"){
			UIController.popUI();
		}else if(button.name == "Button_sound"){
			setSoundButtonState(!bSoundOpen);
		}else if(button.name == "Button_shake"){
			setShakeButtonState(!bShakeOpen);
		}else if(button.name == "Button_more"){
			IAPPayment.getInstance().MoreGame();
		}else if(button.name == "Button_dingdan"){
			connectNetwork();
		}
    }
	
	private void connectNetwork(){
		bool netok = SystemManager.isNetworkAvailable();
		
		if(netok == false){
			UITiplayer.Show("没有网络，请打开网络后重试");
			return;
		}
		
		// The loading layer stays up until connectCallback fails, the BillResult reply arrives, or
		// MsgCallback sees a network error.
		UILoadingLayer.show(false);
		NetworkManager.getInstance().ConnectNetwork(connectCallback);
	}
	
	private void connectCallback(int ret){
		// Only a return of 1 counts as connected; any other value hides the loading layer and ends
		// the flow.
		if(ret == 1){
			print("网络连接成功！");
			requestBillResult();
		}else{
			UITiplayer.Show("网络连接失败，请稍后重试");
			UILoadingLayer.hide();
		}
	}
	
	private void NetworkCallback(int protoNum, byte[] data){
		string protoName = LuaManager.getProtoName(protoNum);
		LuaTable luaTable = LuaManager.getLuaReceiveData(protoName, data);
		
		// Replies with other proto names are ignored, leaving the loading layer and
		// mBillRequesting unchanged.
		if(protoName == "BillResult"){
			mBillRequesting = 0;
			NetworkManager.getInstance().CloseNetwork();
			UILoadingLayer.hide();
			
			LuaTable reqInfo = (LuaTable)luaTable["res"];
			bool succeed = Util.Bool(reqInfo["succeed"]);
			print("UISetting NetworkCallback BillResult succeed = "+succeed);
			
			if(succeed){
				getBillSuccess();
			}else{
				UITiplayer.Show("请求支付结果失败，请稍后重试");
			}
		}
	}
	
	private void getBillSuccess() {
		//从帐单列表中移除
		LuaManager.callFunction("localdata/localsystemdata","LocalBillInfo.removeBill", mBillId);
		UIRewardLayer.getReward(mDropId);
		refreshView();
	}
	
	public void requestBillResult(){
		object[] billInfo = LuaManager.callFunction("localdata/localsystemdata","LocalBillInfo.getBillInfo");
		// The Lua call returns the drop id first and the bill id second; both are kept for
		// getBillSuccess after the reply.
		mDropId = Util.Int(billInfo[0]);
		mBillId = billInfo[1].ToString();
		
		string protoName = "BillResult";
		int sdkPayChannelId = Util.Int(LuaManager.getConfigData("sdkpaychannelid"));
		byte[] data = LuaManager.getLuaSendData(protoName,mBillId,sdkPayChannelId);
		int protoNum = LuaManager.getProtoId(protoName);
		NetworkManager.getInstance().SendMessage(protoNum,data,NetworkCallback);
		
		print(string.Format("begin requestBillResult = {0},{1}",mBillId,sdkPayChannelId));
		// Set after sending, so a network error from here on is reported as a timeout.
		mBillRequesting = 1;
	}
	
	public void MsgCallback(string msg, params object[] param){
		if(msg == "Msg_NetworkError"){
			UILoadingLayer.hide();
			
			if(mBillRequesting == 1){
				UITiplayer.Show("请求支付结果超时，请稍后重试");
			}
			// Cleared on every network error, so a later error with no pending request shows no
			// tip.
			mBillRequesting = 0;
		}
	}
}
