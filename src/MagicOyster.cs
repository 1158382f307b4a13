/*
 * Shows a reward object that opens at most once per calendar day, when today's steps beat the
 * average by more than 5%. After game data loads, a coroutine checks the goal every 60 seconds.
 * When the goal is met, the oyster starts its effect and saves the time under last_oyster.
 * Clicking the open oyster AmountClicks times pays the special reward from DataManager and saves
 * the game.
 */
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Inherits from Special.
/// </summary>
public class MagicOyster : Special
{

    #region Fields

    private Animator m_anim;

    private bool m_EffectActive;
    #endregion

    #region Properties

    public int AmountClicks = 1;
    private bool m_GetPrize;

    public GFXTimer gfx;

    public GameObject coinReward;

    public int goldReward = 45;

    private int currentClicks;

    #endregion

    #region Methods

    private DateTime lastOpenTime;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        lastOpenTime = DateTime.MinValue;
        m_anim = GetComponent<Animator>();
        
        // A missing key leaves DateTime.MinValue, so the first check on any day can open the
        // oyster.
        if (PlayerPrefs.HasKey("last_oyster"))
        {
            lastOpenTime = DateTime.Parse(PlayerPrefs.GetString("last_oyster"));
        }
        
        StartCoroutine(waitForReady((bool ready) =>
            {
                if(ready)
                {
                    StartCoroutine(StartCheckingGoal());
                }
            }));

        TutorialMessageControler.Instance.AddMessage(10,this.gameObject);
        TutorialMessageControler.Instance.StartTutorial();
    }

    private IEnumerator waitForReady(Action<bool> ready)
    {
        while(SaveLoad.gameData == null)
        {
            yield return null;
        }

        ready(true);
    }

    private IEnumerator StartCheckingGoal()
    {
        while (true)
        {
            // Compares dates only, so after an opening the goal is not checked again until the
            // next calendar day.
            if (DateTime.Now.Date != lastOpenTime.Date)
            {
                if (CheckGoal(SaveLoad.gameData.GetLastRecord().mSteps, SaveLoad.gameData.averageSteps, SaveLoad.gameData.GetRecordFromYesterday().mSteps))
                {
                    gfx.Play();
                    m_anim.SetInteger("state", 1);
                    m_EffectActive = true;
                    yield return new WaitForSeconds(1.5f);
                    // The time is saved after the 1.5-second animation wait, so it persists across
                    // restarts.
                    PlayerPrefs.SetString("last_oyster", DateTime.Now.ToString());
                    lastOpenTime = DateTime.Now;
                }
            }

            yield return new WaitForSeconds(60f);
        }
    }

    private bool CheckGoal(int dailySteps, int averageSteps, int yesterdaySteps)
    {
        // Example: average 1000 gives a threshold of floor(1050) = 1050, so 1051 or more steps are
        // needed. yesterdaySteps is not used.
        if (dailySteps > Mathf.FloorToInt((averageSteps) + ((averageSteps) * .05f)))
        {
            return true;
        }
        return false;
    }

    public void GetClick()
    {
        if (m_EffectActive)
        {
            // Each click that does not finish schedules ClickLife, which takes that click back
            // after 5 seconds. With AmountClicks 3, the three clicks must come within 5 seconds of
            // each other.
            currentClicks++;

            if (currentClicks == AmountClicks)
            {
                currentClicks = 0;
                m_GetPrize = true;
                m_EffectActive = false;
                m_anim.SetInteger("state", 2);
                gfx.Stop();
				GameObject go = Instantiate(coinReward);
				go.transform.SetParent(transform);
				go.transform.localPosition = Vector3.zero;
                SaveLoad.gameData.AddDebugMoney(DataManager.Instance.GetSpecialReward(id));

                SaveLoad.Save();
            }
            else
            {
                StartCoroutine(ClickLife());
            }
        }
    }

    private IEnumerator ClickLife()
    {
        yield return new WaitForSeconds(5f);
        currentClicks--;
    }
    #endregion
}
