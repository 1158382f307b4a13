/*
 * Runs one fish as an event-driven state machine. CreateStates builds one FishState object per
 * state, and ChangeState rebinds the events to the current state's handlers, so Update, touches,
 * triggers and drags reach only that state. Hunger, sickness and death advance through a shared
 * mTimeToNextState countdown driven by named timer coroutines, and fishData keeps the last feeding
 * time and state. On load, UpdateFishState replays the time that passed since the last feeding.
 * Each accepted state change is saved through SaveLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnitySteer.Behaviors;
using UnityEngine;
using Parse;

public class Fish : Item
{
	/// <summary>
	/// While true, GetIsAwake ignores the time of day and returns only !sleep.
	/// </summary>
	public bool testing = true;
	public bool sleep = false;

	public bool inTutorial = false;

    public Material material;
	public FishStates mainState;

    public event Action OnEnterState;
    public event Action OnUpdateState;
    public event Action<FishStates> OnLeaveState;

    public event Action OnBubbleTrigger;
    public event Action OnCeilingTrigger;
    public event Action OnDragFish;

    private Spot mSpot;
    public Fish Friend { get; set; }

    [SerializeField]
    private FishStates mCurrentState;
    /// <summary>
    /// Seconds left before the next hunger stage. The timer coroutines count it down, and Eat and
    /// SetSatiated extend or reset it.
    /// </summary>
    [SerializeField] public float mTimeToNextState;

    private AutonomousVehicle mAutonomousVehicle;
    private Animator mAnimator;

    private List<FishState> mStates;

    private GameObject m_sick_GFX;

    /// <summary>
    /// Seconds carried over from UpdateFishState. The next timer coroutine subtracts them once and
    /// then zeroes them.
    /// </summary>
    private double extraTime = 0;
    protected bool mSleping = false;
    /// <summary>
    /// m_shakeCount counts completed shakes inside the current 2-second window, m_shake marks a
    /// shake that has started but not finished, and m_started prevents a second ShakeTime window
    /// from opening.
    /// </summary>
    private int m_shakeCount = 0;
    private bool m_shake = false;
    private bool m_started = false;

    /// <summary>
    /// Awake captures these from the vehicle; the night values are half the day values.
    /// </summary>
    private float nightSpeed;
    private float daySpeed;

    private float nightForce;
    private float dayForce;   

    public int diet;
    public float timeToBecomeHungry;
    public float timeToBecomeSick;
    public float timeToBecomeDead;

    public int currentlyEaten;

    public FishAwakeMode awakeMode;

    protected FishData fishData;

    public Spot CurrentSpot
    {
        get
        {
            return mSpot;
        }

        set
        {
            mSpot = value;
        }
    }

    public FishStates CurrentState
    {
        get
        {
            return mCurrentState;
        }
    }

    public bool isSleeping
    {
        get
        {
            return mSleping;
        }
    }

    /// <summary>
    /// For example, with timeToBecomeHungry 3600 and a last full feeding 4000 s ago, this returns
    /// true. It needs fishData to be set.
    /// </summary>
    public bool isHungry()
    {
        DateTime timeNow = DateTime.Now;
        return (timeNow - fishData.mLastFullyFed).TotalSeconds >= timeToBecomeHungry;
    }

    public AutonomousVehicle Vehicle
    {
        get
        {
            if(mAutonomousVehicle == null)
            {
                mAutonomousVehicle = GetComponent<AutonomousVehicle>();
            }

            return mAutonomousVehicle;
        }
    }

    public Animator FishAnimator
    {
        get
        {
            if(mAnimator == null)
            {
                mAnimator = GetComponent<Animator>();
            }

            return mAnimator;  
        }
    }

    void Awake()
    {
        if (steering == null)
        {
            steering = gameObject.GetComponent<SteerForPoint>();
        }

        if (steerForWander == null)
        {
            steerForWander = gameObject.GetComponent<SteerForWander>();
        }

        if (steerForObstacles == null)
        {
            steerForObstacles = gameObject.GetComponent<SteerForSphericalObstacles>();
        }

        // Uses the material of the first SkinnedMeshRenderer found in the children.
        material = GetComponentInChildren<SkinnedMeshRenderer>().GetComponent<Renderer>().material;

        // CreateStates must run first, because WakeUp indexes mStates.
        CreateStates();
        WakeUp();

        nightSpeed = Vehicle.MaxSpeed * 0.5f;
        daySpeed = Vehicle.MaxSpeed;

        nightForce = Vehicle.MaxForce * 0.5f;
        dayForce = Vehicle.MaxForce;
    }

    public override void Update()
    {
        // The current state's update runs before base.Update.
        if(OnUpdateState != null)
        {
            OnUpdateState();
        }

        base.Update();
        if (GetIsAwake())
        {
            if(mSleping)
            {
                mSleping = false;
            }

            // A swing of acceleration.x above 1 arms a shake and opens a single 2-second window.
            // Swinging back below -1.5 completes the shake and counts it.
            if(Input.acceleration.x > 1 && !m_shake)
            {
                m_shake = true;
                if(!m_started)
                {
					m_started = true;
					StartCoroutine(ShakeTime());
                }
            }
            if(Input.acceleration.x < -1.5 && m_shake)
            {
                m_shakeCount++;
                m_shake = false;
            }
			
        }
		else if(!mSleping)
        {
            mSleping = true;
            SlowMovement();
        }
    }

    public void SlowMovement()
    {
    }

    public void EnableMovement()
    {
        // Uses the same 0.3 night threshold as GetIsAwake. For example, a night percentage of 0.5
        // gives half speed and half force.
        float nightPercentage = DayTimeUtils.CalculateNightPercentage();

		if (nightPercentage > 0.3f)
        {
            Vehicle.MaxSpeed = nightSpeed;
            Vehicle.MaxForce = nightForce;
        }
        else
        {
            Vehicle.MaxSpeed = daySpeed;
            Vehicle.MaxForce = dayForce;
        }

        steering.enabled = true;
        steerForWander.enabled = true;
        steerForObstacles.enabled = true;
        Vehicle.CanMove = true;
	}

    /// <summary>
    /// Resets the feeding timestamp and sets the countdown to a full hunger period. It does not
    /// save; Place calls UpdateFishData afterwards.
    /// </summary>
    public void SetSatiated()
    {
        fishData.mLastFullyFed = DateTime.Now;

        mTimeToNextState = timeToBecomeHungry;
        fishData.mTimeForNextState = timeToBecomeHungry;

        Debug.Log("Fishy Fed: " + mTimeToNextState);
    }

	IEnumerator ShakeTime()
    {
		yield return new WaitForSeconds(2.0f);
		// A count above 2 means at least three completed shakes in 2 seconds. The window always
		// clears its counters when it ends.
		if (m_shakeCount > 2)
        {
            ChangeState(FishStates.Spinning);
		}
		m_started = false;
		m_shake = false;
        m_shakeCount = 0;
	}

    void CreateStates()
    {   
        // The order of the Add calls must match the numeric values of FishStates, because every
        // lookup uses mStates[(int)state].
        mStates = new List<FishState>();

        mStates.Add(new FishStateWakingUp(this));
        mStates.Add(new FishStateIdle(this));
        mStates.Add(new FishStateSwimming(this));
        mStates.Add(new FishStateHidden(this));
        mStates.Add(new FishStateDragged(this));
        mStates.Add(new FishStateSpinning(this));
        mStates.Add(new FishStatePlayingWithBubbles(this));
        mStates.Add(new FishStateJumping(this));
        mStates.Add(new FishStateWelcome(this));
        mStates.Add(new FishStateFollowingTheFinger(this));
        mStates.Add(new FishStateChasingFood(this));
        mStates.Add(new FishStateEating(this));
        mStates.Add(new FishStateSwimmingToHiddenSpot(this));
        mStates.Add(new FishStateLeavingHiddenSpot(this));
        mStates.Add(new FishStateFindingAFriend(this));
        mStates.Add(new FishStateWatingForAFriend(this));
        mStates.Add(new FishStatePlayingWithAFriend(this));
        mStates.Add(new FishStateHungry(this));
        mStates.Add(new FishStateSick(this));
        mStates.Add(new FishStateDead(this));
        mStates.Add(new FishStateHappy(this));
    }

    public void ChangeState(FishStates state)
    {
        // Repeating the current state is ignored, so its enter handler does not run again.
        if (mCurrentState == state || !CanGoToState(state))
        {
            return;
        }

        // The old state's leave handler runs first and receives the target state. Only after that
        // are the old handlers unbound and the new state's handlers bound, entered and persisted.
        OnLeaveState(state);
        OnEnterState -= mStates[(int)CurrentState].OnEnterState;
        OnUpdateState -= mStates[(int)CurrentState].OnUpdateState;
        OnLeaveState -= mStates[(int)CurrentState].OnLeaveState;
        OnTouch -= mStates[(int)CurrentState].OnTouch;
        OnBubbleTrigger -= mStates[(int)CurrentState].OnBubbleTrigger;
        OnCeilingTrigger -= mStates[(int)CurrentState].OnCeilingTrigger;
        OnDragFish -= mStates[(int)CurrentState].OnDragFish;

		mCurrentState = state;

        OnEnterState += mStates[(int)CurrentState].OnEnterState;
		OnUpdateState += mStates[(int)CurrentState].OnUpdateState;
		OnLeaveState += mStates[(int)CurrentState].OnLeaveState;
		OnTouch += mStates[(int)CurrentState].OnTouch;
        OnBubbleTrigger += mStates[(int)CurrentState].OnBubbleTrigger;
        OnCeilingTrigger += mStates[(int)CurrentState].OnCeilingTrigger;
        OnDragFish += mStates[(int)CurrentState].OnDragFish;

        OnEnterState();

        UpdateFishData();
	}

    private bool CanGoToState(FishStates state)
    {
        // Dead is terminal: no state change leaves it.
        if(mCurrentState == FishStates.Dead)
        {
            return false;
        }
        // State changes driven by needs or dragging are always allowed. Every other state, such as
        // Spinning or the friend states, needs the fish awake and the tank's dirt percentage
        // exactly 0.
        return state == FishStates.Happy ||
            state == FishStates.Idle ||
            state == FishStates.Dragged ||
            state == FishStates.Dead ||
            state == FishStates.Sick || 
			state == FishStates.Hungry ||
			state == FishStates.Swimming ||
            state == FishStates.ChasingFood ||
            state == FishStates.Eating ||
            (GetIsAwake() && Tank.Instance.dirtyManager.DirtyPercentage == 0.0f);
    }

	/// <summary>
	/// Binds the WakingUp handlers directly, without a leave step. It assumes no handlers are bound
	/// yet, which is the case when Awake calls it.
	/// </summary>
	private void WakeUp()
    {
		mCurrentState = FishStates.WakingUp;

		OnEnterState += mStates[(int)CurrentState].OnEnterState;
		OnUpdateState += mStates[(int)CurrentState].OnUpdateState;
		OnLeaveState += mStates[(int)CurrentState].OnLeaveState;
		OnTouch += mStates[(int)CurrentState].OnTouch;
		OnBubbleTrigger += mStates[(int)CurrentState].OnBubbleTrigger;
		OnCeilingTrigger += mStates[(int)CurrentState].OnCeilingTrigger;
        OnDragFish += mStates[(int)CurrentState].OnDragFish;

        OnEnterState();
	}

    public override void Place()
    {
        // A newly placed fish gets a save record before its state is stored.
        if(fishData == null)
        {
            fishData = SaveLoad.gameData.AddFish(id);
        }

        Spot s = SpotController.Instance.GetFreeSpot();
        mSpot = s;
        s.SetOcuppied(this);

        transform.position = s.transform.position;
        // Rotates to a random heading of 0 to 90 degrees about the vertical axis.
        transform.Rotate(new Vector3(0,1,0), UnityEngine.Random.Range(0,90));
		
        ChangeState(FishStates.Happy);
        
		SetSatiated();
        UpdateFishData();
    }

    void OnApplicationQuit()
    {
        NotificationController.Instance.SetFishNotifications();
    }

    void OnApplicationPause(bool paused)
    {
        NotificationController.Instance.SetFishNotifications();
    }

    public void UpdateFishData()
    {
        // The save call runs even when fishData is null.
        if (fishData != null)
        {
            fishData.mCurrentState = CurrentState;
            fishData.mTimeForNextState = mTimeToNextState;
        }


        SaveLoad.Save(false);
    }

    public override void DoubleTap()
    {
        // In editable mode a double tap removes the fish after a warning. Otherwise it spins the
        // fish, but only from Idle or Swimming.
        if (UiController.Instance.State == GameState.FishTankEditable)
        {
            WarnThenRemove();
        }
        else
        {
            if (CurrentState == FishStates.Idle || CurrentState == FishStates.Swimming)
            {
                ChangeState(FishStates.Spinning);
            }
        }
    }

    public override void Remove()
    {
        DestroyObject();
    }

    public void DestroyObject()
    {
        // Removes the save record and saves before the object is destroyed.
        SaveLoad.gameData.RemoveFish(id);
        SaveLoad.Save(false);
        ItemFactory.Instance.DestroyItem(gameObject.GetInstanceID());
        GameObject.Destroy(gameObject);
    }

    public override void Drag()
    {
        OnDragFish();
    }

    public SteerForPoint steering;
    public SteerForWander steerForWander;
    public SteerForSphericalObstacles steerForObstacles;

    public override void Load()
    {
        // Used when no saved data exists; the fish starts in Welcome instead of replaying hunger.
        Debug.Log("loading without fishdata");

        Spot s = SpotController.Instance.GetFreeSpot();
        mSpot = s;
        
        s.SetOcuppied(this);

        positionToRemove = -36;
        transform.position = s.transform.position;
        transform.Rotate(new Vector3(0,1,0), UnityEngine.Random.Range(0,360));

		ChangeState(FishStates.Welcome);
    }

    public void Load(FishData fishData)
    {
        Spot s = SpotController.Instance.GetFreeSpot();
        mSpot = s;
        s.SetOcuppied(this);

        positionToRemove = -36;
        this.fishData = fishData;

        transform.position = s.transform.position;
        transform.Rotate(new Vector3(0,1,0), UnityEngine.Random.Range(0,360));

        // Replays the saved hunger state against the current time.
        UpdateFishState(fishData);
    }

    public void UpdateFishStateExternally()
    {
        UpdateFishState(fishData);
    }

    public void Eat()
    {
        // Credits the eaten share of the diet as hunger time. For example, with diet 4,
        // currentlyEaten 1 and timeToBecomeHungry 3600, times is 0.25. That adds 900 s to the
        // countdown and moves mLastFullyFed 900 s later.
        float times = (float)currentlyEaten / diet;

        mTimeToNextState += times * timeToBecomeHungry;
        fishData.mTimeForNextState = mTimeToNextState;

        fishData.mLastFullyFed = fishData.mLastFullyFed.AddSeconds(times * timeToBecomeHungry);

        SaveLoad.Save(false);
    }

    /// <summary>
    /// Walks the stages from the last full feeding, subtracting each stage's length from the
    /// elapsed time. Example with hungry 100, sick 50 and dead 50, a saved Happy state with
    /// mTimeForNextState 100, and a feeding 170 s ago: the first stage sets Hungry, sets the
    /// countdown to 50 and leaves 70 s. The second keeps Hungry or rolls Sick, sets the countdown
    /// to 50 and leaves 20 s. 20 is less than 50, so the fish is not dead, and extraTime becomes
    /// 20.
    /// </summary>
    private void UpdateFishState(FishData fishData)
    {
        float dirtyPercentage = Tank.Instance.CalculateDirtyPercentage();
        DateTime timeNow = DateTime.Now;

        double secondsSinceLastFed = (timeNow - fishData.mLastFullyFed).TotalSeconds;

        this.mTimeToNextState = fishData.mTimeForNextState;

        Debug.Log(string.Format("fish {0}: time since fed: {1}, mTimeToNextState: {2}, state: {3}, algae: {4}", name, secondsSinceLastFed, mTimeToNextState, fishData.mCurrentState, dirtyPercentage));
       
        if(this.timeToBecomeHungry <= secondsSinceLastFed || this.mTimeToNextState < secondsSinceLastFed)
        {
            // A saved Hungry, Sick or Dead state skips this step, and the elapsed time is not
            // reduced by it.
            if (fishData.mCurrentState != FishStates.Dead &&
                fishData.mCurrentState != FishStates.Sick &&
                fishData.mCurrentState != FishStates.Hungry)
            {
                if(this.mTimeToNextState < secondsSinceLastFed)
                {
                    this.mTimeToNextState = this.timeToBecomeSick;
                }
                fishData.mCurrentState = FishStates.Hungry;

                secondsSinceLastFed -= this.timeToBecomeHungry;
            }
        }

        if(this.timeToBecomeSick <= secondsSinceLastFed || this.mTimeToNextState < secondsSinceLastFed)
        {
            if(fishData.mCurrentState == FishStates.Hungry)
            {
                // The roll is 0 to 99, so a dirt percentage of 30 gives a 30 percent chance of
                // becoming Sick.
                if (UnityEngine.Random.Range(0, 100) < dirtyPercentage)
                {
                    fishData.mCurrentState = FishStates.Sick;
                }
                else
                {
                    fishData.mCurrentState = FishStates.Hungry;
                }

                if(this.mTimeToNextState < secondsSinceLastFed)
                {
                    this.mTimeToNextState = this.timeToBecomeDead;
                }

                secondsSinceLastFed -= this.timeToBecomeSick;
            }           
        }

        if(this.timeToBecomeDead <= secondsSinceLastFed && fishData.mCurrentState == FishStates.Sick)
        {
            this.mTimeToNextState = 0;
            fishData.mCurrentState = FishStates.Dead;
        }

        if(fishData.mCurrentState == FishStates.Dead)
        {   
            float z = transform.position.z;

            if (z < 59)
            {
                z = 59;
            }

            this.transform.position = new Vector3(this.transform.position.x, 35, z);
        }

        // Any other saved state, such as Swimming or Spinning, restarts as Happy.
        if( fishData.mCurrentState != FishStates.Dead &&
            fishData.mCurrentState != FishStates.Sick &&
            fishData.mCurrentState != FishStates.Hungry)
        {
            fishData.mCurrentState = FishStates.Happy;
        }

        this.extraTime = secondsSinceLastFed;
        // If the fish is already in this state, ChangeState does nothing and the state is not
        // entered again.
        this.ChangeState(fishData.mCurrentState);
    }

    void OnTriggerEnter(Collider other)
    {
        // Collider tags are routed to the current state's trigger handlers.
        if (other.tag == "BubbleParticle")
        {
            OnBubbleTrigger();
        }
        else if (other.tag == "Ceiling")
        {
            OnCeilingTrigger();
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Disables wandering and obstacle steering while touching an Item; EnableMovement turns
        // them back on.
        if (other.tag == "Item")
        {
            GetComponent<SteerForWander>().enabled = false;
            GetComponent<SteerForSphericalObstacles>().enabled = false;
        }
    }

    public void PlayWithAFriend()
    {
        StartCoroutine(WaitForFriendsMovement());
    }

    public void StartHappyState()
    {
        this.mTimeToNextState = this.timeToBecomeHungry;
        // Timers are started by name so the Stop methods can end them with the string overload of
        // StopCoroutine.
        StartCoroutine("StartTimerToBecomeHungry");
    }

    public void StartHungryState()
    {
        this.mTimeToNextState = this.timeToBecomeSick;
        StartCoroutine("StartTimerToBecomeSick");
    }

    public void StartSickState()
    {
        this.mTimeToNextState = this.timeToBecomeDead;
        StartCoroutine("StartTimerToBecomeDead");
        // Loads the sick effect from Resources and attaches it at the fish's origin;
        // DestroySickGFX removes it.
        m_sick_GFX = Instantiate((GameObject)Resources.Load("gfx/ft_sick_fish_gfx"));
        m_sick_GFX.transform.SetParent(transform);
        m_sick_GFX.transform.localPosition = Vector3.zero;
    }

    public void StopHappyState()
    {
        StopCoroutine("StartTimerToBecomeHungry");
    }

    public void StopHungryState()
    {
        StopCoroutine("StartTimerToBecomeSick");
    }

    public void StopSickState()
    {
        StopCoroutine("StartTimerToBecomeDead");
    }

    public void DestroySickGFX()
    {
        Destroy(m_sick_GFX);
    }

    IEnumerator WaitForFriendsMovement()
    {
        yield return new WaitForSeconds(0.5f);

        this.ChangeState(FishStates.PlayingWithAFriend);
    }

    IEnumerator StartTimerToBecomeHungry()
    {
        // The carried-over time is subtracted first, then the countdown ticks once per second. For
        // example, a countdown of 50 with extraTime 20 waits about 30 s before requesting the next
        // state. ChangeState may still refuse that state, for example when the fish is Dead.
        mTimeToNextState -= (float)extraTime;
        extraTime = 0;

        while(mTimeToNextState > 0)
        {
            yield return new WaitForSeconds(1);
            mTimeToNextState -= 1;
        }

        this.ChangeState(FishStates.Hungry);
    }

    IEnumerator StartTimerToBecomeSick()
    {
        mTimeToNextState -= (float)extraTime;
        extraTime = 0;

        while (mTimeToNextState > 0)
        {
            yield return new WaitForSeconds(1);
            mTimeToNextState -= 1;
        }

        this.ChangeState(FishStates.Sick);
    }

    IEnumerator StartTimerToBecomeDead()
    {
        mTimeToNextState -= (float)extraTime;
        extraTime = 0;

        while (mTimeToNextState > 0)
        {
            yield return new WaitForSeconds(1);
            mTimeToNextState -= 1;
        }

        this.ChangeState(FishStates.Dead);
    }

	public bool GetIsAwake()
	{
		if (testing)
		{
			return !sleep;
		}

		bool isNight = DayTimeUtils.CalculateNightPercentage() > 0.3f;
		// Awake when the fish's mode matches the time of day and it is not dead. It is also awake,
		// regardless of time or death, when the first_fish preference is missing or 0.
		return (awakeMode == FishAwakeMode.Day && !isNight && mCurrentState != FishStates.Dead) ||
			(awakeMode == FishAwakeMode.Night && isNight && mCurrentState != FishStates.Dead) ||
			!PlayerPrefs.HasKey("first_fish") ||
			PlayerPrefs.GetInt("first_fish") == 0
		;
	}

    /// <summary>
    /// Maps the need level to three 33.3 bands: Happy covers 66.7 to 100, Hungry 33.3 to 66.7, Sick
    /// 0 to 33.3, and Dead is 0. It reads mainState, not CurrentState. For example, Hungry with 25
    /// s left of a 50 s sick timer gives 100 − 33.33 − (33.33 − 16.67) = 50.
    /// </summary>
    public float GetPercentage()
    {
        float value = 100;

        if(mainState == FishStates.Hungry)
        {
            value -= 33.333333f;
            value -= 33.333333f - (mTimeToNextState * 100 / timeToBecomeSick * 0.333333333f);
        }
        else if(mainState ==  FishStates.Sick)
        {
            value -= 66.66666666f;
            value -= 33.333333f - (mTimeToNextState * 100 / timeToBecomeDead * 0.333333333f);
        }
        else if(mainState == FishStates.Dead)
        {
            value = 0;
        }
        else
        {
            value -= 33.333333f - (mTimeToNextState * 100 / timeToBecomeHungry * 0.333333333f);
        }

        return value;
    }
}
