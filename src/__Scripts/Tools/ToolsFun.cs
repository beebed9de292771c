/*
 * Keeps game data behind a lazily created shared instance from GetInstance. Most getters and
 * setters read or write one PlayerPrefs key, a few go through PrefsWriter, and some fields live
 * only in memory for the session. Timers are stored as six integer keys sharing a caller-chosen
 * prefix. SaveCurrentTimeData writes them from the current clock, SetAddSecondNewTime shifts them,
 * and GetLastSecond, GetLastADSecond and GetLastMainMenuADSecond turn them into elapsed or
 * remaining seconds. Some setters call PlayerPrefs.Save at once; the rest wait for SavePlayerData
 * or another save.
 */
using UnityEngine;
using System;

/// <summary>
/// 
/// 保存数据
/// </summary>
public class ToolsFun
{
    /// <summary>
    /// The current level index and the ad flag below are held only in memory, so they start at
    /// their defaults in each new instance.
    /// </summary>
    private int m_curLevelIndex=0;
    private bool m_showAdInGame = false;
    public ToolsFun()
    {
    }
    private static ToolsFun m_toosFun = null;
    public static ToolsFun GetInstance()
    {
        // Created on the first call; later calls return the same object.
        if (m_toosFun == null)
        {
            m_toosFun = new ToolsFun();
            return m_toosFun;
        }
        else
        {
            return m_toosFun;
        }
    }

    public void SetFirstPay(int i,int state)
    {
        // The key is the prefix plus the index, so index 2 gives thirdPayTip2; it is saved to disk
        // at once.
        PlayerPrefs.SetInt("thirdPayTip" + i, state);
        PlayerPrefs.Save();
    }
    public int GetFirstPay(int i)
    {
        int leftTimes = PlayerPrefs.GetInt("thirdPayTip" + i, 0);
        return leftTimes;
    }
    public int GetThirdMoney()
    {
        int leftTimes = PlayerPrefs.GetInt("thirdMoney", 0);
        return leftTimes;
    }
    public void SetThirdMoney(int value)
    {
        // Not saved here; the value persists after the next PlayerPrefs.Save.
        PlayerPrefs.SetInt("thirdMoney", value);      
    }
    
    //存储数据
    public void SavePlayerData()
    {      
        PlayerPrefs.Save();
    }
    /// <summary>
    /// 
    /// 保存关卡记录
    /// </summary>
    //设置当前关卡
    public void SetCurLevel(int index)
    {
        m_curLevelIndex = index;
    }
    //获取当前关卡
    public int GetCurLevelIndex()
    {
        return m_curLevelIndex;
    }
    //获取礼包状态
    public int GetBuyState(int index, int value)
    {
        // The key is libao plus the index; unset entries read as 0.
        int getvalue = PlayerPrefs.GetInt("libao"+index, 0);
        return getvalue;
    }
    //存储礼包状态
    public void SetBuyState(int index,int value)
    {
        PlayerPrefs.SetInt("libao" + index, value);
    }
    /// <summary>
    /// 
    /// 存储道具数量
    /// </summary>
    public int GetSongBing()
    {
        int getvalue = PlayerPrefs.GetInt("songbingCount", 0);
        return getvalue;
    }
    public void SetSongBing(int i)
    {
        PlayerPrefs.SetInt("songbingCount",i);
    }
    /// <summary>
    /// 
    /// 存储点数
    /// </summary>
    //获取点数数量

    public int GetPointCount()
    {
        // Stored through PrefsWriter rather than PlayerPrefs directly, under a fixed key,
        // defaulting to 0.
        int getvalue = PrefsWriter.GetValueCS<int>("L.U.P.", 0);
        return getvalue;
    }
    //存储点数数量
    public void SetPointCount(int i)
    {
        PrefsWriter.SetValueCS<int>("L.U.P.",i);
    }
    /// <summary>
    /// 
    /// 获取当前时间
    /// </summary>
    public int GetYear()
    {
        return System.DateTime.Now.Year;
    }
    public int GetMonth()
    {
        return System.DateTime.Now.Month;
    }
    public int GetDay()
    {
        return System.DateTime.Now.Day;
    }
    public int GetHour()
    {
        return System.DateTime.Now.Hour;
    }
    public int GetMinutes()
    {
        return System.DateTime.Now.Minute;
    }
    public int GetSecond()
    {
        return System.DateTime.Now.Second;
    }
    /// <summary>
    /// 
    /// 
    /// 存储时间
    /// </summary>
    public void SetSaveYear(string perfStrin,int year)
    {
        // Timestamp keys join the prefix and a suffix, so prefix songBingBuff gives
        // songBingBuffcuryear; the six setters and getters below must use the same prefix.
        PlayerPrefs.SetInt(perfStrin+"curyear", year);
    }
    public void SetSaveMonth(string perfStrin, int month)
    {
        PlayerPrefs.SetInt(perfStrin + "curmonth", month);
    }
    public void SetSaveDay(string perfStrin, int day)
    {
        PlayerPrefs.SetInt(perfStrin + "curday", day);
    }
    public void SetSaveHour(string perfStrin, int hour)
    {
        PlayerPrefs.SetInt(perfStrin + "curhour", hour);
    }
    public void SetSaveMinutes(string perfStrin, int minu)
    {
        PlayerPrefs.SetInt(perfStrin + "curminu", minu);
    }
    public void SetSaveSecond(string perfStrin, int second)
    {
        PlayerPrefs.SetInt(perfStrin + "cursecond", second);
    }
    public int GetSaveYear(string perfStrin)
    {
        int year=PlayerPrefs.GetInt(perfStrin + "curyear", 0);
        return year;
    }
    public int GetSaveMonth(string perfStrin)
    {
        int month=PlayerPrefs.GetInt(perfStrin + "curmonth", 0);
        return month;
    }
    public int GetSaveDay(string perfStrin)
    {
        int day=PlayerPrefs.GetInt(perfStrin + "curday", 0);
        return day;
    }
    public int GetSaveHour(string perfStrin)
    {
        int hour=PlayerPrefs.GetInt(perfStrin + "curhour", 0);
        return hour;
    }
    public int GetSaveMinutes(string perfStrin)
    {
        int minu=PlayerPrefs.GetInt(perfStrin + "curminu", 0);
        return minu;
    }
    public int GetSaveSecond(string perfStrin)
    {
        int second=PlayerPrefs.GetInt(perfStrin + "cursecond", 0);
        return second;
    }
    /// <summary>
    /// 
    /// 
    /// 上一次点击升级是否完成
    /// </summary>
	public void SetCurrentLevelUpState(string name,int i)
    {
        // The name is the whole key here, and SaveCurrentTimeData uses the same name as its
        // timestamp prefix, so the flag and its time sit side by side.
        PlayerPrefs.SetInt(name,i);
    }
	public int GetCurrentLevelUpState(string name)
    {
        int state=PlayerPrefs.GetInt(name,0);
        return state;
    }
  
    /// <summary>
    /// 
    /// 
    /// 获取道具个数
    /// </summary>
    public int GetItemCount(int i)
    {
        // Stored as a string; an unset slot reads as 3, and stored text that is not an integer
        // makes int.Parse throw.
        string curTime=PlayerPrefs.GetString("item_three"+i,"3");
        int time=int.Parse(curTime);
        return time;
    }
    public void SetItemCount(int i,int count)
    {
        
        // Concatenation gives the decimal text that GetItemCount parses back.
        string sCount=string.Empty+count;
        PlayerPrefs.SetString("item_three" + i,sCount);
    }
    /// <summary>
    /// 
    /// 设置礼包是否购买
    /// </summary>
    /// <param name="state"></param>
    public void SetBuyLiBaoState(bool state)
    {
        // Stored as 1 or 0 rather than as a bool.
        if(state)
            PlayerPrefs.SetInt("buyLibaoState_hei", 1);
        else
            PlayerPrefs.SetInt("buyLibaoState_hei",0);
    }
    public int GetBuyLiBaoState()
    {
        int state=PlayerPrefs.GetInt("buyLibaoState_hei", 0);
        return state;
    }
    public void SaveCurrentTimeData(string name)
    {
        // Sets the flag under name to 1, then writes each date part from the clock and saves
        // everything in one go.
        SetCurrentLevelUpState(name, 1);
        int curYear=GetYear();
        SetSaveYear(name, curYear);
        int curMonth=GetMonth();
        SetSaveMonth(name, curMonth);
        int curDay=GetDay();
        SetSaveDay(name, curDay);
        int curHour=GetHour();
        SetSaveHour(name, curHour);
        int curMinute=GetMinutes();
        SetSaveMinutes(name, curMinute);
        int curSecond=GetSecond();
        SetSaveSecond(name, curSecond);


        PlayerPrefs.Save();
    }
    /// <summary>
    /// 
    /// 计算剩余时间
    /// </summary>
    public int GetLastSecond(string prefer,int curLevel,int typeIndex)
    {
        System.DateTime now = System.DateTime.Now;
        int lastYear=GetSaveYear(prefer);
        int lastMonth=GetSaveMonth(prefer);
        int lastDay=GetSaveDay(prefer);
        int lastHour=GetSaveHour(prefer);
        int lastMinute=GetSaveMinutes(prefer);
        int lastSecond=GetSaveSecond(prefer);
        // Needs a timestamp saved under prefer: with none, the year, month and day read as 0 and
        // the DateTime constructor throws.
        System.DateTime lastTime = new System.DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);
        TimeSpan ts1 = now - lastTime;
        int cha = (int)ts1.TotalSeconds;
        // Taking the absolute value treats a clock moved back the same as time passed forward.
        if(cha<0)
        {
            cha=cha*-1;
        }
        int total = 0;
        // Timer length in hours: a typeIndex up to 17 gives 1 hour at curLevel 0, 3 hours at
        // curLevel 1 and 0 otherwise; any higher typeIndex gives 8 hours.
        if (typeIndex <= 17)
        {
            if (curLevel == 0)
            {
              
                total = 1;
            }
            else if (curLevel == 1)
            {
             
                total = 3;
            }
        }
        else 
        {
           
            total = 8;
        }
        // For typeIndex 5, curLevel 1, 1800 s elapsed and one stored reduction, this gives 10800 -
        // 1800 - 3600 = 5400 seconds left; the result goes negative once the timer has expired.
        int leftTime = total * 3600 - cha;
        // Each count stored under prefer plus level_upTime cuts one hour off the timer.
        int adCount = GetInstance().GetLevelUpTimeSub(prefer);
        if (adCount != 0)
        {
            leftTime -= (adCount * 3600);
        }
        return leftTime;
    }
    public int GetLastADSecond(string prefer)
    {
        System.DateTime now = System.DateTime.Now;
        int lastYear = GetSaveYear(prefer);
        int lastMonth = GetSaveMonth(prefer);
        int lastDay = GetSaveDay(prefer);
        int lastHour = GetSaveHour(prefer);
        int lastMinute = GetSaveMinutes(prefer);
        int lastSecond = GetSaveSecond(prefer);
        // With no timestamp saved it reports 100 elapsed seconds instead of building a date.
        if (lastYear == 0)
            return 100;

        System.DateTime lastTime = new System.DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);
        TimeSpan ts1 = now - lastTime;
        int cha = (int)ts1.TotalSeconds;
        if (cha < 0)
        {
            cha = cha * -1;
        }
        // Returns elapsed seconds, not time left.
        return cha;
    }
    public int GetLastMainMenuADSecond(string prefer)
    {
        System.DateTime now = System.DateTime.Now;
        int lastYear = GetSaveYear(prefer);
        int lastMonth = GetSaveMonth(prefer);
        int lastDay = GetSaveDay(prefer);
        int lastHour = GetSaveHour(prefer);
        int lastMinute = GetSaveMinutes(prefer);
        int lastSecond = GetSaveSecond(prefer);
        // No timestamp means nothing is left to wait for.
        if (lastYear == 0)
            return 0;

        System.DateTime lastTime = new System.DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);
        TimeSpan ts1 = now - lastTime;
        int cha = (int)ts1.TotalSeconds;
        if (cha < 0)
        {
            cha = cha * -1;
        }
        // The window is 600 s by default, 1800 s for levelUpAdPoint and 3600 s for
        // MainMenuAdPoint; MainMenuAdPoint saved 1000 s ago leaves 2600.
        int total = 600;
        if (prefer.Equals("levelUpAdPoint"))
        {
            total = 1800;
        }
        else if (prefer.Equals("MainMenuAdPoint"))
        { 
            total = 3600; 
        }

        int leftTime = total - cha;
        return leftTime;
    }
    public void SetAddSecondNewTime(string key, long seconds)
    {
        System.DateTime now = System.DateTime.Now;
        int lastYear = GetSaveYear(key);
        int lastMonth = GetSaveMonth(key);
        int lastDay = GetSaveDay(key);
        int lastHour = GetSaveHour(key);
        int lastMinute = GetSaveMinutes(key);
        int lastSecond = GetSaveSecond(key);
        // Without a saved timestamp nothing is changed.
        if (lastYear == 0)
            return;
        System.DateTime lastTime = new System.DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);
        // AddSeconds carries over into minutes, days and so on; a positive value moves the stored
        // moment later, so a countdown read by GetLastSecond gains that many seconds while the
        // saved time is still in the past.
        System.DateTime newTime = lastTime.AddSeconds(seconds);
        int nY = newTime.Year;
        SetSaveYear(key, nY);
        int nM = newTime.Month;
        SetSaveMonth(key, nM);
        int nD = newTime.Day;
        SetSaveDay(key, nD);
        int nH = newTime.Hour;
        SetSaveHour(key, nH);
        int nMn = newTime.Minute;
        SetSaveMinutes(key, nMn);
        int nS = newTime.Second;
        SetSaveSecond(key, nS);

        PlayerPrefs.Save();
    }
    public void SetPlayerUnLock(PlayerType.CharacterType type,bool unLock)
    {
        // Concatenating an enum uses its name, so the key ends in the character type's name, as in
        // CharacterUnlockednewUnLockRoleKnight.
        string index="CharacterUnlockednewUnLockRole"+type;
        PrefsWriter.SetValue<bool>(index,unLock);
    }
    public bool GetPlayerUnLock(PlayerType.CharacterType type)
    {
        // Types whose enum value is below the entry at index 4 of GConst.UNLOCK_ORDER count as
        // unlocked without reading storage.
        if(type<GConst.UNLOCK_ORDER[4])
            return true;
        string index = "CharacterUnlockednewUnLockRole" + type;
        bool unLock = PrefsWriter.GetValue<bool>(index,false);
        return unLock;
    }
   
    public void UnLockAllChapters()
    {
        // Walks the indices up to the length of GConst.CHARACTER_NAMES, casts each to a character
        // type and unlocks all of them except Health, PerkSlots and Unknown.
        for (int i = 0; i < GConst.CHARACTER_NAMES.Length; ++i)
        {
            PlayerType.CharacterType type = (PlayerType.CharacterType)i;
            if (!type.Equals(PlayerType.CharacterType.Health) && 
                !type.Equals(PlayerType.CharacterType.PerkSlots) && 
                !type.Equals(PlayerType.CharacterType.Unknown))
                SetPlayerUnLock(type, true);
        }
    }
    public int GetLevelUpCount()
    {
        // Starts at 1 when never set.
        int count = PlayerPrefs.GetInt("LevelUpCount", 1);
        return count;
    }
    public void SetLevelUpCount(int i)
    {
        PlayerPrefs.SetInt("LevelUpCount", i);
    }
	public void GetLevelUpState () {

	}
    /// <summary>
    /// 
    /// 
    /// 道具介绍
    /// </summary>
    public int GetGuideItemState(int index)
    {
        // Guide states default to 1 when unset.
        int count = PlayerPrefs.GetInt("itemGuide"+index, 1);
        return count;
    }
    public void SetGuideItemState(int index, int value)
    {
        PlayerPrefs.SetInt("itemGuide" + index, value);
    }
    /// <summary>
    /// 
    /// 
    /// 签到天数
    /// </summary>
    public int GetSignDay()
    {
        int day = PlayerPrefs.GetInt("signDay", 0);
        return day;
    }
    public int GetSignMonth()
    {
        int month = PlayerPrefs.GetInt("signMonth", 0);
        return month;
    }
    public void SetSignDay(int day)
    {
        PlayerPrefs.SetInt("signDay", day);
    }
    public void SetSignMonth(int month)
    {
        PlayerPrefs.SetInt("signMonth", month);
        // Saving here also writes the day if SetSignDay was called just before.
        PlayerPrefs.Save();
    }
    //桃子buff状态
    public void SetSongBingBuff(int state)
    {
        PlayerPrefs.SetInt("songBingBuff", state);
    }
    public int GetSongBingBuff()
    {
        int state=PlayerPrefs.GetInt("songBingBuff",0);
        // States 1 and 2 are timed: GetLastSecond with curLevel 0 and typeIndex 0 gives a one-hour
        // window from the time saved under songBingBuff, less an hour per stored reduction. A time
        // saved 4000 s ago leaves -400, so the state drops to 0.
        if (state == 1 || state == 2)
        {
            int leftTime = GetInstance().GetLastSecond("songBingBuff",0,0);
            if(leftTime<=0)
            {
                state=0;
                // This reset is not saved to disk until a later PlayerPrefs.Save.
                PlayerPrefs.SetInt("songBingBuff", 0);
            }
        }
        return state;
    }
    //死亡次数
    public void AddPlayerDiedTimes()
    {
        // Counts up from 0 and saves straight away.
        int times=PlayerPrefs.GetInt("playerDiedTimes", 0) + 1;
        PlayerPrefs.SetInt("playerDiedTimes", times);
        PlayerPrefs.Save();
    }
    public int GetPlayerDiedTimes()
    {
        int times=PlayerPrefs.GetInt("playerDiedTimes", 0);
        return times;
    }
    //桃子引导状态
    public void SetGuideLifeState(int state)
    {
        PlayerPrefs.SetInt("lifeGuideState", state);
    }
    public int GetGuideLifeState()
    {
        // Defaults to 1 when unset.
        int state = PlayerPrefs.GetInt("lifeGuideState", 1);
        return state;
    }

    /// <summary>
    /// 
    /// 
    /// 奖杯礼包
    /// </summary>
    public int GetButtonGetState(int index)
    {
        int count = PlayerPrefs.GetInt("buttonGetGift" + index, 0);
        return count;
    }
    public void SetButtonGetState(int index, int value)
    {
        PlayerPrefs.SetInt("buttonGetGift" + index, value);
    }
    /// <summary>
    /// 
    /// 
    /// 主界面广告提示
    /// </summary>
    public int GetShowAdPointCount()
    {
        int state = PlayerPrefs.GetInt("GetShowAdPointState", 0);
        return state;
        
    }
    public void SetShowAdPointCount(int count)
    {
        // Saved at once by this setter and the level-up one below, unlike most keys here.
        PlayerPrefs.SetInt("GetShowAdPointState", count);
        PlayerPrefs.Save();
    }
    //升级广告提示
    public int GetShowAdLevelUpCount()
    {
        int state = PlayerPrefs.GetInt("GetShowAdLevelUpState", 0);
        return state;
    }
    public void SetShowAdLevelUpCount(int count)
    {
        PlayerPrefs.SetInt("GetShowAdLevelUpState", count);
        PlayerPrefs.Save();
    }
    public void SetLevelUpTimeSub(string name,int state)
    {
        // The key is name plus level_upTime; GetLastSecond reads it under its prefer argument and
        // shortens the timer by an hour per count.
        PlayerPrefs.SetInt(name+"level_upTime", state);
        PlayerPrefs.Save();
    }
    public int GetLevelUpTimeSub(string name)
    {
        int state = PlayerPrefs.GetInt(name + "level_upTime", 0);
        return state;
    }
    //游戏结束广告
    public void SetShowAdInGameOver(bool enable)
    {
        m_showAdInGame = enable;
    }
    public bool GetShowAdInGameOver()
    {
        return m_showAdInGame;
    }
    //主界面
    public int GetLastAdTimesMainMenu()
    {
        // The remaining count defaults to 10 here and to 3 for the level select entry below.
        int count = PlayerPrefs.GetInt("Last_AdTimes0", 10);
        return count;
    }
    public void SetLastAdTimesMainMenu(int i)
    {
        PlayerPrefs.GetInt("Last_AdTimes0", 10);
        PlayerPrefs.SetInt("Last_AdTimes0", i);
    }
    //关卡选择界面
    public int GetLastAdTimesLevelSelect()
    {
        int count = PlayerPrefs.GetInt("Last_AdTimes1", 3);
        return count;
    }
    public void SetLastAdTimesLevelSelect(int i)
    {
        PlayerPrefs.GetInt("Last_AdTimes1", 3);
        PlayerPrefs.SetInt("Last_AdTimes1", i);
    }

    //boss怒气怪
    //true表示  //0->初始化骷髅  1->垃圾骨头  2->巨狼骷髅战士
    private bool m_isAnagry = false;
    private int m_enemyType = 0;
    private int m_enemyPoolIndex = 0;
    public void SetAnagry(bool ay, int type, int index)
    {
        // The flag, enemy type and pool index are set together and kept only for the session.
        m_isAnagry = ay;
        m_enemyType = type;
        m_enemyPoolIndex = index;
    }
    public bool GetAnagry()
    {
        return m_isAnagry;
    }
    public int GetAnagryType()
    {
        return m_enemyType;
    }
    public int GetAnagryPoolIndex()
    {
        return m_enemyPoolIndex;
    }

    private bool m_flyEnemy=false;
    private int m_enemy2Index = 0;
    public void SetHadFlyEnemy(bool hadFlyEnemy, int index)
    {
        // Same pattern: an in-memory flag with an index stored alongside it.
        m_flyEnemy = hadFlyEnemy;
        m_enemy2Index = index;
    }
    public bool HadFlyEnemy()
    {
        return m_flyEnemy;
    }
    public int HadFlyEnemyIndex()
    {
        return m_enemy2Index;
    }

    private int m_noCount = 0;
    //不播放广告次数
    public void SetNoAdCount(int i)
    {
        // Kept in memory only, starting at 0 in a new instance.
        m_noCount = i;
    }
    public int GetNoAdCount()
    {
        return m_noCount;
    }

}
