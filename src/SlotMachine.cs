using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The slot machine of the ship's interior (the daily bonus). The player holds tokens, shown as a
/// stack of coins, and at times a free coin. A tapped coin is inserted (TryInsertCoin) and the
/// machine spins through the server; the reward (cash, spins or tokens) comes with the answer.
/// Each free coin spun brings the treasure chest nearer; once open, a tap on it gives its reward.
/// </summary>
public class SlotMachine : JellySingleton<SlotMachine, SlotMachine>
{
    #region Fields

    /// <summary>
    /// The reels' result and its reward, e.g. "Win3: +10,000 Cash".
    /// </summary>
    private const string RESULT_FORMAT = "{0}: +{1:N0} {2}";
    private const string CHEST_RESULT = "Chest";

    public CoinStacks CoinStacks;
    public Coin FreeCoin;

    /// <summary>
    /// What the reels stopped on and what it paid (the chest's reward too).
    /// </summary>
    public exSpriteFont ResultText;

    /// <summary>
    /// How long the reels turn before the result shows.
    /// </summary>
    public float SpinTime = 3f;

    /// <summary>
    /// The result forced by the paytable cheats; None asks for a normal spin.
    /// </summary>
    [HideInInspector]
    public SlotMachineResultType ExpectedResult = SlotMachineResultType.None;

    /// <summary>
    /// Raised when a spin ended and its reward was applied.
    /// </summary>
    public event Action OnFinishSpin;

    /// <summary>
    /// Raised with the new number of tokens whenever it changes.
    /// </summary>
    public event Action<int> OnCoinAmountChange;

    private Coin _insertedCoin;

    #endregion

    #region Properties

    public int CoinCount { get; private set; }

    public bool HasFreeCoin { get; private set; }

    public bool IsSpinning { get; private set; }

    /// <summary>
    /// The free coins still to spin before the treasure chest opens.
    /// </summary>
    public int FreeSpinsToOpenChest { get; private set; }

    #endregion

    #region Public Methods

    public override void Init()
    {
    }

    /// <summary>
    /// Takes the player's tokens and free coin from the login.
    /// </summary>
    public void OnLoggedIn(LoginResponse loginResponse)
    {
        CoinCount = loginResponse.SlotSpinTokens;
        HasFreeCoin = loginResponse.HasFreeSlotSpin;
        FreeSpinsToOpenChest = loginResponse.FreeSpinsToOpenChest;

        if (CoinStacks != null)
        {
            CoinStacks.SetStartingCoins(CoinCount);
        }

        UpdateButton();
        RaiseCoinAmountChange();
    }

    /// <summary>
    /// Inserts the tapped coin and spins. False while a coin is already in (the caller shows the
    /// "coin already inserted" message).
    /// </summary>
    public bool TryInsertCoin(Coin coin)
    {
        if (IsSpinning || _insertedCoin != null)
        {
            return false;
        }

        _insertedCoin = coin;
        IsSpinning = true;
        UpdateButton();
        StartCoroutine(InsertAndSpin(coin));
        return true;
    }

    /// <summary>
    /// The chest's tap: opens it through the server when the player spun enough free coins, else
    /// tells how many it takes.
    /// </summary>
    public void OpenTreasureChest()
    {
        if (IsSpinning)
        {
            return;
        }

        if (FreeSpinsToOpenChest > 0)
        {
            AnalyticsManager.LogDailyLockedChestClicked(FreeSpinsToOpenChest);
            GUIManager.Instance.ShowTreasureChestPopup();
            return;
        }

        IsSpinning = true;
        UpdateButton();
        StartCoroutine(CameraManager.Instance.ZoomOnChest(false, () => CKMClient.Instance.OpenChest(OnOpenChestResponse)));
    }

    public void PlayInsertCoinSound()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverPull);
    }

    /// <summary>
    /// Lets the coins be tapped only while the machine is free, and shows the free coin when the
    /// player has one (and while it goes in). The server spends the free coin first, so the stack
    /// waits until it is used.
    /// </summary>
    public void UpdateButton()
    {
        if (CoinStacks != null)
        {
            CoinStacks.Usable = !IsSpinning && CoinCount > 0 && !HasFreeCoin;
        }
        if (FreeCoin != null)
        {
            FreeCoin.gameObject.SetActive(HasFreeCoin || _insertedCoin == FreeCoin);
        }
    }

    /// <summary>
    /// Takes the server's token count and free coin (the countdown's refresh).
    /// </summary>
    public void UpdateTokens(GetSlotSpinsAmountResponse response)
    {
        if (response == null || !response.IsValid)
        {
            return;
        }

        HasFreeCoin = response.HasFreeSpin;
        SetCoinCount(response.SlotSpinTokens);
        UpdateButton();
    }

    /// <summary>
    /// Adds bought tokens to the stack.
    /// </summary>
    public void AddCoins(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        CoinCount += amount;
        if (CoinStacks != null)
        {
            StartCoroutine(CoinStacks.AddCoins(amount));
        }
        RaiseCoinAmountChange();
    }

    #endregion

    #region Private Methods

    private IEnumerator InsertAndSpin(Coin coin)
    {
        yield return new WaitForSeconds(coin.GetAnimationLength());
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyReelSpin, true);
        CKMClient.Instance.SpinSlotMachine(OnSlotSpinResponse, ExpectedResult);
    }

    private void OnSlotSpinResponse(SlotSpinResponse response)
    {
        if (!this)
        {
            return;
        }

        if (response == null || response.IsConnectionFailure || !response.IsValid)
        {
            AudioManager.Instance.StopFXLoop();
            if (_insertedCoin != null)
            {
                _insertedCoin.ResetState();
            }
            _insertedCoin = null;
            IsSpinning = false;
            UpdateButton();
            return;
        }

        StartCoroutine(ShowResult(response));
    }

    private IEnumerator ShowResult(SlotSpinResponse response)
    {
        Coin coin = _insertedCoin;
        bool wasFree = coin == FreeCoin;
        if (wasFree)
        {
            FreeCoin.ResetState();
            // The countdown takes its time from the login: it starts again from the spin's next free time.
            LoginResponseContainer.LoginResponse.NextFreeSlotSpinSeconds = response.NextFreeSlotSpinSeconds;
            TokenCountdown.Instance.Init();
        }
        else if (coin != null && CoinStacks != null)
        {
            CoinStacks.DestroyCoin(coin);
        }

        HasFreeCoin = response.HasFreeSpin;
        FreeSpinsToOpenChest = response.FreeSpinsToOpenChest;
        SetCoinCount(response.SlotSpinTokens);

        yield return new WaitForSeconds(SpinTime);

        AudioManager audio = AudioManager.Instance;
        audio.StopFXLoop();
        audio.PlayFX(AudioManager.SoundFXType.DailyReelStop);

        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.PlaySlotResultAnimation();
        }

        ApplyReward(response.RewardType, response.RewardAmount, response.PlayerState);
        ShowReward(response.Result.ToString(), response.RewardType, response.RewardAmount);

        _insertedCoin = null;
        IsSpinning = false;
        UpdateButton();

        if (OnFinishSpin != null)
        {
            OnFinishSpin();
        }
    }

    /// <summary>
    /// The response's player state holds the totals after the reward.
    /// </summary>
    private void ApplyReward(InAppType rewardType, int rewardAmount, Player playerState)
    {
        if (rewardAmount <= 0 || playerState == null)
        {
            return;
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailySlotWin);
        GameManager gameManager = GameManager.Instance;
        GUIManager gui = GUIManager.Instance;

        switch (rewardType)
        {
            case InAppType.Cash:
                AnalyticsManager.AddEarnings(rewardAmount, true);
                gameManager.Cash = playerState.Cash;
                gui.UpdateCash(playerState.Cash);
                break;
            case InAppType.Spins:
                gameManager.Spins = playerState.Spins;
                gui.UpdateSpins(playerState.Spins);
                SpinBar.Instance.UpdateSpinsBarVisual(playerState.Spins);
                break;
            case InAppType.SlotSpins:
                break;
        }
    }

    private void ShowReward(string result, InAppType rewardType, int rewardAmount)
    {
        ResultText.text = string.Format(RESULT_FORMAT, result, rewardAmount, rewardType);
        ResultText.Commit();
    }

    private void SetCoinCount(int count)
    {
        if (count == CoinCount)
        {
            return;
        }

        if (count > CoinCount)
        {
            AddCoins(count - CoinCount);
            return;
        }

        CoinCount = count;
        RaiseCoinAmountChange();
    }

    private void OnOpenChestResponse(OpenChestResponse response)
    {
        if (!this)
        {
            return;
        }

        if (response != null && !response.IsConnectionFailure && response.IsValid)
        {
            FreeSpinsToOpenChest = response.FreeSpinsToOpenChest;
            AnalyticsManager.LogDailyChestOpened(response.RewardAmount);
            AnalyticsManager.SetChestEarningAmount(response.RewardAmount);
            ApplyReward(response.RewardType, response.RewardAmount, response.PlayerState);
            ShowReward(CHEST_RESULT, response.RewardType, response.RewardAmount);
        }

        StartCoroutine(CameraManager.Instance.ZoomOnChest(true));
        IsSpinning = false;
        UpdateButton();
    }

    /// <summary>
    /// Also keeps the count for the next start's summary of this session.
    /// </summary>
    private void RaiseCoinAmountChange()
    {
        SaveManager.LastSlotMachineTokenCount = CoinCount;
        if (OnCoinAmountChange != null)
        {
            OnCoinAmountChange(CoinCount);
        }
    }

    #endregion
}
