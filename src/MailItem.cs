/*
 * Fills one row of the mail list from a zMail: text, sender, days left before expiry and a claim
 * button. Awake caches the child widgets, so initByData must run after it. MailListPanel calls
 * initByData when the row is created and again after a claim to redraw the row.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts.Game.Framework;

public class MailItem : MonoBehaviour {

    public Sprite[] btnSprite;

    public int mailId;

    private zMail _mailData;

    private Text mailInfo;
    private Text sender;
    private Text timer;
    private Button btnGet;

    /// <summary>
    /// Can be called again on the same row; it rebinds or clears the click handler according to
    /// hasget.
    /// </summary>
    public void initByData(zMail mailData)
    {
        _mailData = mailData;
        mailId = mailData.msgid;
        mailInfo.text = mailData.msg;

        if (mailData.nickname != string.Empty)
        {
            sender.text = mailData.nickname;
        }
        else
        {
            // With no nickname, msgtype 0 labels the sender "系统" and any other type "好友".
            sender.text = mailData.msgtype == 0 ? "系统" : "好友";
        }
        timer.text = "剩余" + getRestDay(mailData.createtime) + "天";
        if (mailData.attach == string.Empty)
        {
            btnGet.gameObject.SetActive(false);
        }
        else
        {
            // hasget indexes btnSprite directly, so it is expected to be 0 or 1, with a sprite for
            // each.
            btnGet.image.sprite = btnSprite[mailData.hasget];

            if (mailData.hasget == 0)
            {
                btnGet.transform.Find("Text").GetComponent<Text>().text = "未领取";
                EventTriggerListener.Get(btnGet.gameObject).onClick = onGetAttach;
            }
            else if (mailData.hasget == 1)
            {
                btnGet.transform.Find("Text").GetComponent<Text>().text = "已领取";
                // Clearing the handler stops a claimed mail from sending another claim request.
                EventTriggerListener.Get(btnGet.gameObject).onClick = null;
            }
        }
        
    }

    public void onGetAttach(GameObject go)
    {
        Debuger.Log("on click get attach id:" + mailId);
        Singleton<GsGameData>.Instance.gamenet.sendGetMailAttach(mailId);
    }

    //返回邮件的剩余天数
    private int getRestDay(int timeStamp)
    {
        int timekeep = 7;

        int restDay;

        string nowTimeStamp = GetTimeStamp(System.DateTime.Now);

        // Expiry is the creation time plus seven days in seconds, rounded up to whole days. A mail
        // created 49 hours ago gives (604800 − 176400) / 86400 ≈ 4.96, shown as 5. Once past
        // expiry the result is zero or negative.
        restDay = Mathf.CeilToInt((float)(timekeep*24*60*60 + timeStamp - Int64.Parse(nowTimeStamp)) / 86400f);

        return restDay;

      
    }


    //获取当前时间戳


    private string GetTimeStamp(System.DateTime time)
    {
        
        DateTime startDate = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        TimeSpan timeSpan = time.Subtract(startDate);
        string timeStamp = timeSpan.Ticks.ToString();   //获取当前时间戳
        // Ticks count 100-nanosecond units, so dropping the last seven digits gives whole seconds
        // since the epoch, which is taken in local time.
        timeStamp = timeStamp.Substring(0, timeStamp.Length - 7);
        return timeStamp;
    }
   
    void Awake()
    {
        mailInfo = transform.Find("mailInfo").GetComponent<Text>();
        sender = transform.Find("sender").GetComponent<Text>();
        timer = transform.Find("timer").GetComponent<Text>();
        btnGet = transform.Find("btn_get").GetComponent<Button>();
    }

    
}
