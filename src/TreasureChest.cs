/*
 * Runs a daily treasure chest event at a random time kept in PlayerPrefs. Start loads or creates
 * that time. Update watches for it, schedules the next one for tomorrow between 8:00 and 20:00,
 * and locks the chest if the moment passed less than 20 minutes ago. While locked, phone shakes
 * are counted. The first shake starts ShakeTime, which after shakeTime seconds ends shaking and
 * makes a reward available. A click passed in through GetClick then runs RewardAndClose, which
 * pays coins, saves the game, and resets the animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Parse;
using System;
using System.Collections.Generic;

public class TreasureChest : Special
{
    public int shakeTime = 5;
    public int goldReward = 2;

    Animator m_anim;
    int m_shakeCount;
    bool m_shake;
    bool m_canShake;

    public GFXTimer gfx;
    public GameObject coinReward;
    public GameObject coin;
    public ParticleSystem particles;

    bool m_started;

    bool testing = false;

    /// <summary>
    /// Stored under the PlayerPrefs key "treasure_time" as a DateTime string, and parsed back in
    /// Start.
    /// </summary>
    public DateTime timeToLockChest = DateTime.MaxValue;

    private Chest chestEffect;
    private bool rewardAvailable;

    
    private static readonly System.Random rnd = new System.Random();
    public static TreasureChest instance = null;

    /// <summary>
    /// Picks a uniformly random moment starting at from and spanning the range. For example, from
    /// 8:00 to 20:00 with NextDouble 0.25 gives 11:00. If to is earlier than from, the range is
    /// negative and the result falls before from.
    /// </summary>
    public static DateTime GetRandomDate(DateTime from, DateTime to)
    {
        var range = to - from;
        var randTimeSpan = new TimeSpan((long)(rnd.NextDouble() * range.Ticks));
        return from + randTimeSpan;
    }

    void Start()
    {
        // The static field refers to whichever chest ran Start most recently.
        instance = this;
        chestEffect = GetComponent<Chest>();
        m_anim = GetComponent<Animator>();
        // With no saved time, the first event is scheduled between now and 20:00 today.
        if (!PlayerPrefs.HasKey("treasure_time"))
            SetChestEffectTime(DateTime.Now);
        // The string written by ToString is parsed back with the same current-culture format.
        timeToLockChest = DateTime.Parse(PlayerPrefs.GetString("treasure_time"));

        if (testing)
            timeToLockChest = DateTime.Now.AddSeconds(20);

        coin.SetActive(false);
        TutorialMessageControler.Instance.AddMessage(9, coin);
        TutorialMessageControler.Instance.StartTutorial();
    }

    void SetChestEffectTime(DateTime startTime)
    {
        var endTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, 20, 0, 0);
        var newTime = GetRandomDate(startTime, endTime);
        PlayerPrefs.SetString("treasure_time", newTime.ToString());
        timeToLockChest = newTime;
    }

    DateTime GetStartOfDay(DateTime date)
    {
        return new DateTime(date.Year, date.Month, date.Day, 8, 0, 0);
    }

    IEnumerator LockChest()
    {
        chestEffect.CanPlayBubbles = false;
        yield return new WaitForEndOfFrame();
        TutorialMessageControler.Instance.AddMessage(8, coin);
        TutorialMessageControler.Instance.StartTutorial();
        particles.Play();
        // Resets shake tracking so that a fresh shake cycle can start.
        m_started = false;
        m_shakeCount = 0;
        m_canShake = true;
        m_anim.SetInteger("state", 2);
    }

    IEnumerator FinishEffect(float time)
    {
        yield return new WaitForSeconds(time);
        m_anim.SetInteger("state", 0);
        chestEffect.CanPlayBubbles = true;
    }

    public override void Update()
    {
        if(DateTime.Now > timeToLockChest)
        {
            // Whole minutes elapsed since the scheduled moment.
            int minutes = (int)(DateTime.Now - timeToLockChest).TotalMinutes;
            // The next event is scheduled tomorrow between 8:00 and 20:00, so this check runs once
            // per scheduled time.
            SetChestEffectTime(GetStartOfDay(DateTime.Today.AddDays(1)));

            // Worked example: scheduled at 14:00 and seen at 14:15, minutes is 15 and the chest
            // locks. Seen at 15:00 instead, minutes is 60 and that day's event is skipped.
            if(minutes < 20)
                StartCoroutine(LockChest());
        }

        if (m_canShake)
        {
            // Edge-triggered counting: m_shake rises above 1.5 and adds one count when it falls
            // back. Each up-and-down motion therefore counts once, and only the first starts
            // ShakeTime.
            if (Input.acceleration.magnitude > 1.5f && !m_shake)
            {
                m_shake = true;

                if (!m_started)
                {
                    m_started = true;
                    StartCoroutine(ShakeTime());
                }
            }

            if (Input.acceleration.magnitude < 1.5f && m_shake)
            {
                ++m_shakeCount;
                m_shake = false;
                StopCoroutine(ShakeTime());
            }
        }
   }

    public void GetClick()
    {
        if(rewardAvailable)
            StartCoroutine(RewardAndClose());
    }

    IEnumerator ShakeTime()
    {
        coin.SetActive(true);
        gfx.Play();
        Handheld.Vibrate();
        // Waits shakeTime seconds, 5 by default. Only shakes inside this window add to the count,
        // because m_canShake then turns false.
        yield return new WaitForSeconds(shakeTime);

        rewardAvailable = true;
        m_anim.SetInteger("state", 1);
        m_canShake = false;

        gfx.Stop();
    }

    IEnumerator RewardAndClose()
    {
        // The payout is the special reward for this id plus half the shake count, using integer
        // division. For example, 7 shakes add 3 coins.
        SaveLoad.gameData.RewardMoney(DataManager.Instance.GetSpecialReward(id) + m_shakeCount / 2, true);
        GameObject g = Instantiate(coinReward);
        coin.SetActive(false);
        rewardAvailable = false;

        particles.Stop();
        g.transform.SetParent(transform);
        g.transform.localPosition = Vector3.zero;

        SaveLoad.Save(false);

        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        // The chest animation returns to state 0 two seconds after the reward.
        yield return new WaitForSeconds(2);

        m_anim.SetInteger("state", 0);
    }
}
