/*
 * Form for an event with a Friday and Saturday sign-up window: Start enlarges the icon of the
 * player's prestige level and works out the time left until sign-up closes. Sign-up is open all of
 * Friday and on Saturday before 22:00. In that window the sign-up button shows, and CountDown, run
 * each second, steps down the remaining time that Start computed. Outside the window only the
 * replay button shows, with the display at zero. The rules panel is shown and hidden by its two
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Wulin : GsUIForm{
    
    /// <summary>
    /// levelContent and rulesPanel are not looked up in Awake, so they must be set from outside,
    /// for example in the Inspector.
    /// </summary>
    public Transform levelContent;

    public Transform rulesPanel;

    private DateTime currentTime;
    private DateTime nextTime;

    /// <summary>
    /// Start fills in this countdown state, CountDown changes it and setFlashTime shows it.
    /// </summary>
    private int remainSeconds;
    private int remainHour;
    private int remainMimute;

    private Text tday;
    private Text thour;
    private Text tminute;

    private Button btnbaoming;
    private Button btnreplay;
    private Button btnClose;
    private Button btnRules;
    private Button btnRanks;
    private Button btnCloseRule;

    private void Awake()
    {
        myParentPanel = this.transform;
        tday = myParentPanel.Find("ruleinfo/time/day/num").GetComponent<Text>();
        thour = myParentPanel.Find("ruleinfo/time/hour/num").GetComponent<Text>();
        tminute = myParentPanel.Find("ruleinfo/time/min/num").GetComponent<Text>();

        btnClose = myParentPanel.Find("btnClose").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
        btnRules = myParentPanel.Find("infoPanel/ruleinfo").GetComponent<Button>();
        btnRules.onClick.AddListener(onRule);
        btnRanks = myParentPanel.Find("infoPanel/rankinfo").GetComponent<Button>();
        btnRanks.onClick.AddListener(onRank);
        btnbaoming = myParentPanel.Find("ruleinfo/baoming").GetComponent<Button>();
        btnbaoming.onClick.AddListener(onBaoming);
        btnreplay = myParentPanel.Find("ruleinfo/replay").GetComponent<Button>();
        btnreplay.onClick.AddListener(onReplay);
        btnCloseRule = myParentPanel.Find("ruletext/btnClose").GetComponent<Button>();
        btnCloseRule.onClick.AddListener(onCloseRule);
    }

    void Start()
    {
        int prestige = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("prestige");
        setPrestige(prestige);

        currentTime = System.DateTime.Now;
         int dayOfWeek = (int)DateTime.Now.DayOfWeek;
        // Saturday at 21:15 falls here with 45 minutes left. Saturday from 22:00 on, and Sunday to
        // Thursday, go to the replay branch.
        if (dayOfWeek == (int)DayOfWeek.Friday || (dayOfWeek == (int)DayOfWeek.Saturday && currentTime.Hour < 22))
        {
            btnbaoming.gameObject.SetActive(true);
            if (dayOfWeek == (int)DayOfWeek.Friday)
            {
                DateTime tempTime = currentTime.AddDays(1);
                // Friday's target is the next day at 22:00, built with AddDays so that the end of
                // a month rolls over correctly.
                nextTime = new DateTime(tempTime.Year, tempTime.Month, tempTime.Day, 22, 0, 0);
            }
            else
            {
                nextTime = new System.DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 22, 0, 0);
            }
            
            System.TimeSpan leftTimeSpan = nextTime.Subtract(currentTime);
            // Hours include whole days, e.g. Friday 20:30 gives 25:30, shown as 01 / 1 / 30;
            // setFlashTime sets the day digit from them, "00" once fewer than 24 hours remain.
            setFlashTime((int)leftTimeSpan.TotalHours, leftTimeSpan.Minutes);

            remainHour = (int)leftTimeSpan.TotalHours;
            remainMimute = leftTimeSpan.Minutes;
            remainSeconds = leftTimeSpan.Seconds;

            // Calls CountDown by name at once and then every second, so the string must match the
            // method's name.
            InvokeRepeating("CountDown", 0, 1);
        }
        else
        {
            btnreplay.gameObject.SetActive(true);
            tday.text = "00";
            thour.text = "00";
            tminute.text = "00";
        }

    }

    /// <summary>
    /// Only the day is padded to two digits; hour and minute are shown as plain numbers, so 9
    /// minutes shows as 9.
    /// </summary>
    void setFlashTime(int hour,int minute)
    {
        tday.text = (hour / 24).ToString("00");
        thour.text = (hour % 24).ToString();
        tminute.text = minute.ToString();
    }

    /// <summary>
    /// Seconds are decremented before the check, so resetting to 60 gives a minute of 60 ticks, and
    /// the display changes only when a minute rolls over. If Start left 0 seconds, the first call,
    /// made at once, rolls the minute over straight away.
    /// </summary>
    void CountDown()
    {
        remainSeconds -= 1;
        if (remainSeconds <= 0)
        {
            remainSeconds = 60;
            remainMimute -= 1;
            if (remainMimute < 0)
            {
                remainMimute = 59;
                remainHour -= 1;
                // Past zero hours the countdown stops and sign-up gives way to replay; hours and
                // minutes are reset to 0 for the last display.
                if (remainHour < 0)
                {
                    remainHour = 0;
                    remainMimute = 0; 
                    CancelInvoke("CountDown");
                    btnbaoming.gameObject.SetActive(false);
                    btnreplay.gameObject.SetActive(true);
                }
            }
            setFlashTime(remainHour, remainMimute);
        }
    }

    /// <summary>
    /// Maps prestige to a level from 1 to 10 using the bands below, each including its lower bound;
    /// for example, 800 falls in 750 to 1399, which is level 3. A negative value matches no band
    /// and keeps level 1. The chosen level's image under levelContent is scaled to 1.5 times its
    /// size.
    /// </summary>
    void setPrestige(int prestige)
    {
        int level = 1;
        if (prestige >= 0 && prestige < 300)
        {
            level = 1;
        }
        else if (prestige >= 300 && prestige < 750)
        {
            level = 2;
        }
        else if (prestige >= 750 && prestige < 1400)
        {
            level = 3;
        }
        else if (prestige >= 1400 && prestige < 2500)
        {
            level = 4;
        }
        else if (prestige >= 2500 && prestige < 4000)
        {
            level = 5;
        }
        else if (prestige >= 4000 && prestige < 6300)
        {
            level = 6;
        }
        else if (prestige >= 6300 && prestige < 10000)
        {
            level = 7;
        }
        else if (prestige >= 10000 && prestige < 15000)
        {
            level = 8;
        }
        else if (prestige >= 15000 && prestige < 23000)
        {
            level = 9;
        }
        else if (prestige >= 23000)
        {
            level = 10;
        }
        RectTransform rect = levelContent.Find("level_" + level + "/levelimage").GetComponent<RectTransform>();
        rect.localScale = new Vector3(1.5f, 1.5f, 1f);
    }

    void Update () {
	
	}

    void onRule()
    {
        rulesPanel.gameObject.SetActive(true);
    }

    void onCloseRule()
    {
        rulesPanel.gameObject.SetActive(false);
    }

    void onRank()
    {
    }

    void onBaoming()
    {
    }

    void onReplay()
    {
    }

}
