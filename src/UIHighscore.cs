/*
 * Shows the endless-mode leaderboard and handles the weekly rank reward. Start turns the reply
 * table passed in as Data[0] into a HighscoreData and fills the player's own rank and score
 * labels. It then binds a TableView whose cells read RankList by index; a placeholder row marks
 * the first break in ranks. The reward button opens a connection and asks for ServerTime.
 * getReward compares that time with the locally stored claim time to allow one claim per week-long
 * window, choosing the drop id from the player's rank via the ld_ranking table. A change-name
 * button on the player's own row opens the name input screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using System.Globalization;
using SimpleFramework;
using SimpleFramework.Manager;

/// <summary>
/// One leaderboard row. A rank of -1 with score -1 and an empty name marks the placeholder getData
/// inserts at a gap.
/// </summary>
public class RankData
{
    public int rank;                      //排名
    public string name;                   //名字
    public int score;                     //分数
}

/// <summary>
/// Parsed leaderboard. RankList keeps the server's row order plus at most one placeholder. myRank
/// comes from the server and myScore from the local best score.
/// </summary>
public class HighscoreData
{
    public List<RankData> RankList;       //排行榜列表
    public int myRank;                    //我的排行
    public int myScore;                   //我的分数

    public HighscoreData()
    {
        RankList = new List<RankData>();
    }
}
/// <summary>
/// 最高积分截面
/// </summary>
public class UIHighscore : UIBase
{

    public HighscoreData data_highscore;
    //Tableview的脚本
    public TableView script;

	// Use this for initialization
	void Start () 
    {
        //处理数据一
        data_highscore = getData();


        // initLayer reads data_highscore, so getData must run first. The cell count is also taken
        // after the placeholder has been added, so the placeholder gets a cell of its own.
        initLayer();

        GameObject rankList = GameObject.Find("list_rank");
        script = rankList.GetComponent<TableView>();

        int itemNum = data_highscore.RankList.Count;
        script.setCellNumber(itemNum);
        script.OnTouch = onTableViewClick;              //Cell点击回调
        script.UpdateCell = UpdateCellDelegate;         //Cell刷新回调

        script.Reload();

	}


    /// <summary>
    /// UI 按钮响应
    /// </summary>
    /// <param name="button"></param>
    public override void onButtonClick(GameObject button)
    {

        if (button.name == "Button_getreward")
        {
            NetworkManager nMgr = NetworkManager.getInstance();
            // The reward flow continues in connectCallback, then sendData and NetworkCallback,
            // which calls getReward with the server time.
            nMgr.ConnectNetwork(connectCallback);

        }
        else if (button.name == "Button_desc")
        {
            UIController.pushUI("endlessmode/ui_rule");
        }
        else if (button.name == "Button_close")
        {
            UIController.popUI();
        }
    }


    /// <summary>
    /// tableview
    /// </summary>
    /// <param name="cellIndex"></param>
    /// <param name="buttonName"></param>
    public void onTableViewClick(int cellIndex,string buttonName)
    {
        // Only the change-name button reacts. After a successful rename, the input screen it
        // pushes reloads this table through script.
        if (buttonName == "Button_changename")
        {
            //改变名字
            //打开输入框
            //若成功，刷新该cell
            //若失败，留在原地

            UIController.pushUI("endlessmode/ui_inputname");
        }
    }


    /// <summary>
    /// cell刷新
    /// </summary>
    /// <param name="index"></param>
    public void UpdateCellDelegate(int index)
    {
        GameObject tableview = GameObject.Find("list_rank");
        // Sprite_replace under Anchor_center only lends its atlas to the rank-frame backgrounds
        // below.
        GameObject anchor_center = GameObject.Find("ui_highscore/Anchor_center");



        //预制资源
        Transform sprite_replace = anchor_center.transform.FindChild("Sprite_replace");

        Transform cell = script.getCellAtIndex(index);
        Transform bg = cell.FindChild("Sprite_bg");

        Transform Sprite_rank = null;
        Transform Label_rank = bg.FindChild("Label_rank");
        Transform Label_name = bg.FindChild("Label_name");
        Transform Label_score = bg.FindChild("Label_score");

        string AppName = AppConst.AppName;
        //需要显示图片为一名二名三名
        if (AppName.Equals("happyrun"))
        {
            // Only the happyrun layout has a rank medal sprite. For doulong Sprite_rank stays null
            // and is only used under a happyrun check.
            Sprite_rank = bg.FindChild("Sprite_rank");
        }
        else if (AppName.Equals("doulong"))
        {
            Sprite_rank = null;
        }
        

 
        RankData data_rank = data_highscore.RankList[index];

        //初始化数据
        Label_name.GetComponent<UILabel>().text = data_rank.name;
        // setText adds thousands separators, so 1234567 is shown as 1,234,567.
        Label_score.GetComponent<UILabel>().text = setText(data_rank.score);

        //设置前三名
        if (index <= 2)
        {
            // The first three cells by position, index 0 to 2, get the medal and frame numbered
            // index plus one; for example, index 0 uses endless_stage_icon1 and
            // endless_stage_frame1. Their rank label is hidden.
            if (AppName.Equals("happyrun"))
            {
                Sprite_rank.gameObject.SetActive(true);
                Sprite_rank.GetComponent<UISprite>().spriteName = "endless_stage_icon"+(index+1).ToString();
            }
            Label_rank.gameObject.SetActive(false);


            //设置背景
            UISprite spriteBackground = bg.GetComponent<UISprite>();
            spriteBackground.atlas = sprite_replace.GetComponent<UISprite>().atlas;
            spriteBackground.spriteName = "endless_stage_frame" + (index + 1).ToString();
        }
        else if(index > 2)
        {
             // Cells from index 3 on show the rank number as text.
             Label_rank.GetComponent<UILabel>().text = data_rank.rank.ToString();
        }

        //特殊操作
        if (data_rank.rank <= -1)
        {
            // The placeholder row (rank -1) hides its content and shows the loading label instead.
            bg.gameObject.SetActive(false);
            cell.FindChild("Label_loading").gameObject.SetActive(true);
        }
        else if (data_rank.rank == data_highscore.myRank)
        {
            // The player's own row, matched by rank, shows the locally saved name instead of the
            // name in the server list.
            LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            //获取是否能更改名字的数据
            int changenameState = Util.Int(localInfo["m_changenameState"]);
            Label_name.GetComponent<UILabel>().text = localInfo["m_name"].ToString();
            // An m_changenameState of 0 means a rename is still allowed. UIInputname sets it to -1
            // after a successful change, which hides the button.
            if (changenameState == 0)
            {
                bg.FindChild("Button_changename").gameObject.SetActive(true);
            }
            else
            {
                bg.FindChild("Button_changename").gameObject.SetActive(false);
            }
            //底板处理
            if (AppName.Equals("doulong") && data_highscore.myRank > 3)
            {
                // In the doulong layout the player's row outside the top three gets frame5 and new
                // text colours. The colours are RGB bytes divided by 255; for example, 31/255 is
                // about 0.12.
                UISprite spriteBackground = bg.GetComponent<UISprite>();
                spriteBackground.atlas = sprite_replace.GetComponent<UISprite>().atlas;
                spriteBackground.spriteName = "endless_stage_frame5";

                Label_name.GetComponent<UILabel>().color = new Color(31f / 255, 74f / 255, 115f / 255);
                Label_score.GetComponent<UILabel>().color = new Color(0f, 45f / 255, 100f / 255);
            }
        }
    }



    /// <summary>
    /// 处理数据
    /// </summary>
    public HighscoreData getData()
    {
        // Data[0] is the reply table of the RankList request. Its rank array is a Lua sequence
        // read with keys 1 to count, and the object cast selects the object-keyed indexer.
        LuaTable lt = (LuaTable)Data[0];

        HighscoreData hd = new HighscoreData();

        LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int maxScore = Util.Int(localInfo["m_MaxScore"]);


        hd.myRank = Util.Int(lt["myrank"]);
        // myScore is the local best score, not a value from the reply.
        hd.myScore = maxScore;

        LuaTable rank = (LuaTable)lt["rank"];

        int count = LuaManager.getTableArrayCount(rank);

        for (int i = 1; i <= count; i++)
        {
            RankData ra = new RankData();

            LuaTable rankRow = (LuaTable)rank[(object)i];

            ra.rank = Util.Int(rankRow["rank"]);
            ra.name = rankRow["name"].ToString();
            ra.score = Util.Int(rankRow["value"]);

            hd.RankList.Add(ra);
        }

        //排行榜多于100人，返回的RankList很少，是20人，这时算下至前20名，从21开始，一次两个两个的取接下来的数据，出现不连续的情况，则插入占位
        //连续的情况则不处理
        //分析将要插入的位置
        for (int i = 0; i < hd.RankList.Count - 1; i++)
        {


            // Example: ranks 1 to 20 followed by 57 and 58 jump by 37 between indexes 19 and 20,
            // so a placeholder is inserted at index 20 and the loop stops. Only the first gap ever
            // gets one. A list with fewer than two rows is left unchanged.
            int num_now = hd.RankList[i].rank;
            int num_next = hd.RankList[i + 1].rank;


            //出现不连续就插入
            //插入之后find就退出
            if (num_next - num_now > 1)
            {
                RankData rk = new RankData();
                rk.rank = -1;
                rk.name = string.Empty;
                rk.score = -1;
                hd.RankList.Insert(i+1, rk);
                break;
            }
        }

        return hd;
    }

    /// <summary>
    /// 初始化ui
    /// </summary>
    public void initLayer()
    {
        // Fills the fixed labels above the table with the player's own rank and score from
        // data_highscore.
        GameObject anchor_center = GameObject.Find("ui_highscore/Anchor_center");
        Transform node = anchor_center.transform.FindChild("Node");

        Transform Label_myrank = node.transform.FindChild("Label_myrank");
        Transform Label_myscore = node.transform.FindChild("Label_myscore");

        Label_myrank.GetComponent<UILabel>().text = data_highscore.myRank.ToString();
        Label_myscore.GetComponent<UILabel>().text = data_highscore.myScore.ToString();
    }

    /// <summary>
    /// 再处理数据
    /// 分数变成123,456
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    public string setText(int score)
    {
        // Zero and negative scores both print as 0.
        if (score <= 0)
        {
            return "0";
        }
        string result = string.Empty;
        var targetNumber = score;
        // Each pass takes the lowest three digits and prepends them plus a comma. For 1005 the
        // first pass gives 005 and the second gives 1, so the result is 1,005 after the trailing
        // comma is cut. A group is zero-padded only when higher digits remain. An all-zero group
        // is always 000 and cannot lead, because the score here is positive.
        do
        {
            string str = string.Empty;
            int tempNumber = 0; //当前数字
            tempNumber = targetNumber % 1000;
            targetNumber = targetNumber / 1000;
            if (tempNumber == 0)
            {
                str = "000";
            }
            else if (targetNumber > 0)
            {
                str = string.Format("{0:D3}", tempNumber);
            }
            else
            {
                str = tempNumber.ToString();
            }
            result = string.Format("{0},{1}", str, result);
        } while (targetNumber > 0);
        result = result.Substring(0, result.Length - 1);
        return result;
    }

    //---------------------------------------
    private void connectCallback(int ret)
    {

        // Failures are only printed here; no message box is shown.
        if (ret == 1)
        {
            //网络连接成功
            sendData();
        }
        else if (ret == -1)
        {
            print("网络连接超时！");
        }
        else if (ret == -2)
        {
            print("网络连接失败！");
        }
    }



    private void sendData()
    {
        // ServerTime is built with no arguments; the time field of its reply feeds getReward.
        string protoName = "ServerTime";
        int protoId = LuaManager.getProtoId(protoName);
        byte[] data = LuaManager.getLuaSendData(protoName);

        NetworkManager nMgr = NetworkManager.getInstance();
        nMgr.SendMessage(protoId, data, NetworkCallback);
    }


    //网络请求回调
    public void NetworkCallback(int protoNum, byte[] data)
    {
        string protoName = LuaManager.getProtoName(protoNum);
        LuaTable resultTable = LuaManager.getLuaReceiveData(protoName, data);

        // The connection is closed after the switch for every reply, success or not.
        switch (protoName)
        {
            case "ServerTime":
                LuaTable extraTable = (LuaTable)resultTable["res"];
                bool succeed = Util.Bool(extraTable["succeed"]);
                if (succeed)
                {
                    int serverTime = Util.Int(resultTable["time"]);
                    getReward(serverTime);
                }
                else
                {
                    UIMessagebox.Show("获取服务器时间失败.", string.Empty, string.Empty);
                }
                break;
            default:
                break;
        }


        //关闭连接
        NetworkManager nMgr = NetworkManager.getInstance();
        nMgr.CloseNetwork();
    }

    private int getDropidByRank()
    {
        // Scans consecutive pairs of ld_ranking ids as rank thresholds. A rank at or below the
        // first id takes that id's drop; a rank in (id, next_id] takes next_id's. The drop id is
        // the second return value of getValue. With ids 10, 50 and 100, rank 30 picks the row of
        // 50, while rank 200 matches nothing and leaves 5000. With fewer than two ids the loop
        // does not run and 0 is returned. The bracketing relies on ascending ids.
        int dropid = 0;
        int rank = data_highscore.myRank;

        object[] ids = LuaManager.callFunction("xlsdata/ld_ranking", "LuaData_ranking.getIds");
        for (int i = 0; i < ids.Length - 1; i++)
        {
            int id = Util.Int(ids[i].ToString());
            int next_id = Util.Int(ids[i + 1].ToString());

            if (rank <= id)
            {
                dropid = Util.Int(LuaManager.callFunction("xlsdata/ld_ranking", "LuaData_ranking.getValue", id)[1]);
                break;
            }

            if (rank > id && rank <= next_id)
            {
                dropid = Util.Int(LuaManager.callFunction("xlsdata/ld_ranking", "LuaData_ranking.getValue", next_id)[1]);
                break;
            }

            dropid = 5000;
        }

        return dropid;
        
    }


    private void getReward(int serverTime)
    {
        LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int rankreward_state = Util.Int(localInfo["m_rankrewardState"]);

        // State 0 means no reward has been claimed yet, so the first claim skips the weekly check.
        // Each claim sets the state to -1 and stores the local DateManager time in TimeFormat.
        if (rankreward_state == 0)
        {
            //获取lsitReward
            int dropid = getDropidByRank();
            UIRewardLayer.getReward(dropid);

            //存储状态,时间
            localInfo["m_rankrewardState"] = -1;
            DateTime dt = DateManager.getInstance().getDateTime();
            localInfo["m_rankrewardTime"] = dt.ToString(DateManager.TimeFormat, CultureInfo.CurrentCulture);

            //保存
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");

            return;
        }
        else
        {
            //获取lsitReward
            //获取本地时间
            //计算差距判别能否再次获取
            string beforeTime = localInfo["m_rankrewardTime"].ToString();
            // The stored claim time and the server time are both turned into seconds since the
            // same fixed reference moment, so their week boundaries can be compared.
            DateTime before_dt = DateTime.ParseExact(beforeTime, DateManager.TimeFormat, CultureInfo.CurrentCulture);

            TimeSpan before_past = before_dt - new DateTime(1970, 1, 2, 10, 0, 0);
            long before_time = (long)before_past.TotalSeconds;


            TimeZone tz2 = TimeZone.CurrentTimeZone;
            // The server time is added as seconds to 1970-01-01 midnight and converted to local
            // time before the reference is subtracted.
            DateTime origin = DateTime.Parse(DateTime.Now.ToString("1970-01-01 00:00:00"));
            origin = origin.AddSeconds(serverTime);
            origin = tz2.ToLocalTime(origin);
            TimeSpan now_past = origin - new DateTime(1970, 1, 2, 10, 0, 0);
            long now_time = (long)now_past.TotalSeconds;

            //计算是否需要奖励奖励
            int count = 0;
            int start_time = 604800;    //一个星期
            // extra_time is the distance from the last claim to the next multiple of 604800
            // seconds after it. For example, a before_time of 1,000,000 has remainder 395,200, so
            // extra_time is 209,600 and the next window opens at 1,209,600. A now_time of
            // 1,300,000 gives count 1; anything below 1,209,600 gives 0. A claim exactly on a
            // boundary waits a full week.
            int extra_time = start_time - (int)(before_time % start_time);

            if (before_time + extra_time > now_time)
            {
                //无法领取
            }
            else
            {
                before_time += extra_time;
                count = 1;
                count += (int)(now_time - before_time) / start_time;
                if (count < 0)
                {
                    count = 0;
                }
            }

            // count is only tested for being positive, so one reward is granted however many
            // windows have passed.
            if (count > 0)
            {
                //获取lsitReward
                int dropid = getDropidByRank();
                UIRewardLayer.getReward(dropid);

                //存储状态,时间
                localInfo["m_rankrewardState"] = -1;
                DateTime dt = DateManager.getInstance().getDateTime();
                localInfo["m_rankrewardTime"] = dt.ToString(DateManager.TimeFormat, CultureInfo.CurrentCulture);

                //保存
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");

                return;
            }
            else
            {
                //提示该周已领取
                UITiplayer.Show("本周已经领取，下周再来吧");
            }
        }
    }
} 
