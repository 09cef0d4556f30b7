/*
 * Runs a seven-slot daily check-in. Each time the main menu is entered, CheckTime works out the
 * streak day from the stored first check-in date and refreshes the two claim buttons. If a slot is
 * due, it queues displayRewards with PopupQueue. The streak index lives in
 * GameState.DRConsecutiveRewards (0 to 6, or -1 once it runs out), and the per-slot claimed flags
 * live in GameState, so the methods share that state rather than fields. A tap on reCheckinButton
 * buys the first unclaimed slot for 100 coins, and the popup is shown or hidden by moving it
 * between two local positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardsPopup : MonoBehaviour
{
    public double minWaitHours;
    public double maxWaitHours;
    private GameObject todaysReward;

    private double returnHourDifference;
    private int returnDayDifference;

    /// <summary>
    /// Reward prefabs per slot, paired by index with rewardItems. displayRewards walks
    /// rewoards.Count while ReCheckIn and UpdateReCheckInButton assume seven slots, so both lists
    /// must cover indices 0 to 6.
    /// </summary>
    public List<GameObject> rewoards;
    public List<RewardItem> rewardItems;

    public UIActionBtn reCheckinButton;
    public GameObject reCheckinGameObject;
    public GameObject rewardButtonGameObject;
    public Transform MoreCoinsPopup;

    /// <summary>
    /// The streak day doubles as today's slot index; at -1 no index matches, so no slot counts as
    /// today.
    /// </summary>
    private int _today => GameState.Instance.DRConsecutiveRewards;

    //persist DateTime.
    private DateTime _lastRewardTime;
    /// <summary>
    /// Stored in GameState as text. The setter also copies into _lastRewardTime, but the getter
    /// reads only GameState. A null stored value reads as a DateTime of zero ticks, which CheckTime
    /// treats as never rewarded.
    /// </summary>
    public DateTime lastRewardTime
    {
        get
        {
            if (GameState.Instance.DRLastRewardTime == null)
            {
                return new DateTime(0);
            }
            return DateTime.Parse(GameState.Instance.DRLastRewardTime);
        }
        set
        {
            this._lastRewardTime = value;
            GameState.Instance.DRLastRewardTime = _lastRewardTime.ToString();
        }
    }
    /// <summary>
    /// Also stored as text; the getter parses it with no null check, so CheckTime has to set it
    /// before Checkin reads it on a first run.
    /// </summary>
    private DateTime firstCheckInTime
    {
        get
        {
            return DateTime.Parse(GameState.Instance.FirstCheckinTime);
        }
        set
        {
            GameState.Instance.FirstCheckinTime = value.ToString();
        }
    }

    private bool _isDisplayed;
    public bool isDisplayed { get { return _isDisplayed; } }



    //Subscribe some methods to the global Game State events
    void OnEnable()
    {
        GameState.OnMenuEntered += CheckTime;
        GameState.StartNewGame += OnStartNewGame;
        StoreItem.NotEnoughCoins += OnNotEnoughCoins;
    }
    void OnDisable()
    {
        // Removes the same three handlers, so a disabled popup gets no calls from these static
        // events.
        GameState.OnMenuEntered -= CheckTime;
        GameState.StartNewGame -= OnStartNewGame;
        StoreItem.NotEnoughCoins -= OnNotEnoughCoins;
    }

    void OnStartNewGame()
    {
        if (_isDisplayed)
        {
            hidePopup();
        }
    }

    /// <summary>
    /// Moves the popup off screen for the coins panel but leaves _isDisplayed true, so Escape in
    /// Update still reaches hidePopup and fires the popup-removed event.
    /// </summary>
    void OnNotEnoughCoins()
    {
        UIPanelManager.instance.BringIn("MoreCoinsPanel");
        gameObject.transform.localPosition = new Vector3(1000, 1000, 1000);
        _isDisplayed = true;
    }

    /// <summary>
    /// Derives the streak day from calendar days since the first check-in. Seven or more days, or
    /// first check-in two or more calendar years back, gives -1.
    /// </summary>
    private void Checkin()
    {
        var today = DateTime.Now;
        var yearsSinceFirstCheckIn = today.Year - this.firstCheckInTime.Year;
        var firstCheckInDayOfYear = this.firstCheckInTime.DayOfYear;
        var todayDayOfYear = today.DayOfYear;

        if (yearsSinceFirstCheckIn > 1)
            GameState.Instance.DRConsecutiveRewards = -1;
        else if (yearsSinceFirstCheckIn > 0)
        {
            // Days left in the first year plus today's day of year gives the days elapsed: a first
            // check-in on day 363 of a 365-day year stores 2, and on January 3 that is 3 + 2 = 5.
            if (todayDayOfYear + GameState.Instance.DaysLeftInCheckinYear > 6)
                GameState.Instance.DRConsecutiveRewards = -1;
            else
            {
                GameState.Instance.DRConsecutiveRewards = todayDayOfYear + GameState.Instance.DaysLeftInCheckinYear;
            }
        }
        else if (todayDayOfYear - firstCheckInDayOfYear > 6)
            GameState.Instance.DRConsecutiveRewards = -1;
        else
            GameState.Instance.DRConsecutiveRewards = todayDayOfYear - firstCheckInDayOfYear;

    }

    //Called when the Main Menu is entered
    public void CheckTime()
    {

        // Runs while no reward time is stored, which lasts until giveTodaysReward saves one, so
        // each such menu entry sets the first check-in date to now.
        if (lastRewardTime == new DateTime(0))
        {
            firstCheckInTime = DateTime.Now;
            var lastDayOfYear = new DateTime(firstCheckInTime.Year, 12, 31);
            // For 1 March in a non-leap year this stores 365 - 60 = 305.
            GameState.Instance.DaysLeftInCheckinYear = lastDayOfYear.DayOfYear - firstCheckInTime.DayOfYear;

        }
        // Checkin must come first because both following calls read the streak it stores.
        Checkin();
        UpdateReCheckInButton();
        determineRewards();
    }

    public void OnInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt==POINTER_INFO.INPUT_EVENT.TAP)
        {
            ReCheckIn();

        }

    }

    void Awake()
    {
        returnHourDifference = 0;
        // Taps on the re-check-in button reach ReCheckIn through OnInput.
        reCheckinButton.AddInputDelegate(OnInput);

    }

    void Update()
    {
        
        if (!_isDisplayed)
            return;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            hidePopup();
        }
    }

    /// <summary>
    /// Acts only on the first unclaimed slot, then stops at the break. With 100 coins or more, it
    /// marks the slot, grants its StoreItem or CurrencyReward, then takes 100 coins. Otherwise it
    /// offers the green gift bag, then the overflow bag, then the not-enough-coins event.
    /// </summary>
    void ReCheckIn()
    {
        for (int i = 0; i < 7; i++)
        {
            var claimed = GameState.Instance.GetDailyRewardRecord(i);

            if (claimed == false)
            {
                if (GameState.Instance.Coins >= 100)
                {
                    rewardItems[i].Checkin();
                    GameState.Instance.SetDailyRewardRecord(i);
                    StoreItem si = rewoards[i].GetComponent<StoreItem>();
                    if(si)
                    {
                        si.buyItem(true, 0, 1);
                    }
                    else
                    {
                        CurrencyReward cr = rewoards[i].GetComponent<CurrencyReward>();
                        if (cr)
                        {
                            if (cr.currency == CurrencyReward.CurrencyType.Coins)
                            {
                                GameState.Instance.Coins += cr.amount;
                            }
                            else
                            {
                                GameState.Instance.GrubCount += cr.amount;
                            }
                        }
                    }
                    
                    // The cost is taken after a coin reward is added, so 100 coins and a 50-coin
                    // reward end at 50.
                    GameState.Instance.Coins -= 100;
                    
                    UpdateReCheckInButton();
                }
                else
                {
                    if (GameState.Instance.IsDrawGreen == false)
                    {
                        GameState.PopupGreenGiftBag(-11.6f);
                    }
                    else if (GameState.Instance.IsDrawOverflow == false)
                    {
                        GameState.PopupOverflowGiftBag(-11.6f);
                    }
                    else
                    {
                        StoreItem.FireEventNotEnoughCoins();
                    }
                }
                break;
                
            }
		}
    }

    /// <summary>
    /// Shows reCheckinGameObject when the first unclaimed slot is before today or the streak is -1,
    /// and rewardButtonGameObject when today's slot is unclaimed; GameState.IsPopupLongin is set
    /// when either shows. Example: streak 3 with slots 0 and 1 claimed shows re-check-in for slot
    /// 2, plus the reward button if slot 3 is unclaimed.
    /// </summary>
    void UpdateReCheckInButton()
    {
        reCheckinGameObject.SetActive(false);
        // Off too while no slot is today's (streak -1), so no earlier day's button is left to claim.
        rewardButtonGameObject.SetActive(false);
        GameState.IsPopupLongin = false;

        for (int i = 0; i < 7; i++)
        {
            bool claimed = GameState.Instance.GetDailyRewardRecord(i);
            if (claimed == false)
            {
                if (GameState.Instance.DRConsecutiveRewards == -1 || i < GameState.Instance.DRConsecutiveRewards)
                {
                    reCheckinGameObject.SetActive(true);
                    GameState.IsPopupLongin = true;
                }
               
                break;
            }
        }

        for (int i = 0; i < 7; i++)
        {
			if(i == _today)
			{
				bool claimed = GameState.Instance.GetDailyRewardRecord(i);
	            if (claimed == true)
                {
					rewardButtonGameObject.SetActive(false);
                }
                else
                {
                    GameState.IsPopupLongin = true;
                    rewardButtonGameObject.SetActive(true);
                }
                break;
			}
		}
        // Gift bags are cancelled unless nothing is claimable and this is the first pass, since
        // the count grows on every call.
        if (!GameState.IsPopupLongin && (GameState.DailyRewardsCheckCount < 1))
        {

        }
        else
        {
            GameState.CancelAllGiftBag();
        }
        GameState.DailyRewardsCheckCount ++;
    }

    //queues the rewards window if any reward is still unclaimed.
    private void determineRewards()
    {
        var rewardWaiting = false;
        for (int i = 0; i < 7; i++)
        {
            var claimed = GameState.Instance.GetDailyRewardRecord(i);
            if (claimed == false)
            {
                // Uses <= where UpdateReCheckInButton uses <, so an unclaimed slot for today also
                // queues the window.
                if (GameState.Instance.DRConsecutiveRewards == -1 || i <= GameState.Instance.DRConsecutiveRewards)
                {
                    rewardWaiting = true;
                    break;
                }
            }
        }
        if (rewardWaiting)
        {
            // PopupQueue gets this method's name as a string, so renaming displayRewards means
            // changing it here too.
            PopupQueue.addToQueue(this, "displayRewards", null);
        }
    }

    /// <summary>
    /// todaysReward is set only in displayRewards, so nothing is granted before the window has been
    /// filled. Saving lastRewardTime here ends the first-run branch in CheckTime.
    /// </summary>
    void giveTodaysReward()
    {
        if (todaysReward)
        {
            rewardItems[_today].Checkin();
            GameState.Instance.SetDailyRewardRecord(_today);
            lastRewardTime = DateTime.Now;
            rewardButtonGameObject.SetActive(false);
            StoreItem si = todaysReward.GetComponent<StoreItem>();
            if (si)
            {
                si.buyItem(true, 0, 1);
            }
            else
            {
                CurrencyReward cr = todaysReward.GetComponent<CurrencyReward>();
                if (cr)
                {
                    if (cr.currency == CurrencyReward.CurrencyType.Coins)
                    {
                        GameState.Instance.Coins += cr.amount;
                    }
                    else
                    {
                        GameState.Instance.GrubCount += cr.amount;
                    }
                }
            }
        }
    }

    //populates the rewards slots then displays the panel.
    public void displayRewards()
    {
        for (int i = 0; i < rewoards.Count; i++)
        {
            bool isToday = false;
            if (i == _today)
            {
                isToday = true;
                // When the streak is -1 no index matches, so todaysReward keeps whatever it held
                // before.
                todaysReward = rewoards[i];
            }
            rewardItems[i].UpdateItem(rewoards[i], isToday, GameState.Instance.GetDailyRewardRecord(i));
        }

        //display the popup window
        transform.localPosition = new Vector3(0, 7, -12);
        _isDisplayed = true;
    }

    private void hidePopup()
    {
        gameObject.transform.localPosition = new Vector3(1000, 1000, 1000);
        _isDisplayed = false;
        // Reports the removal to PopupQueue after the panel is moved off screen.
        PopupQueue.FireEventPopupRemoved();
    }
}
