using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The slot machine of the ship's interior (the daily bonus). The player holds tokens, shown as a
/// stack of coins, and at times a free coin. A tapped coin is inserted (TryInsertCoin) and the
/// machine spins through the server; the reward (cash, spins or tokens) comes with the answer.
/// </summary>
public class SlotMachine : JellySingleton<SlotMachine, SlotMachine>
{
    #region Fields

    public CoinStacks CoinStacks;
    public Coin FreeCoin;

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

    public void PlayInsertCoinSound()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverPull);
    }

    /// <summary>
    /// Lets the coins be tapped only while the machine is free, and shows the free coin when the
    /// player has one.
    /// </summary>
    public void UpdateButton()
    {
        if (CoinStacks != null)
        {
            CoinStacks.Usable = !IsSpinning && CoinCount > 0;
        }
        if (FreeCoin != null)
        {
            FreeCoin.gameObject.SetActive(HasFreeCoin && _insertedCoin != FreeCoin);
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
        }
        else if (coin != null && CoinStacks != null)
        {
            CoinStacks.DestroyCoin(coin);
        }

        HasFreeCoin = response.HasFreeSpin;
        SetCoinCount(response.SlotSpinTokens);

        yield return new WaitForSeconds(SpinTime);

        AudioManager audio = AudioManager.Instance;
        audio.StopFXLoop();
        audio.PlayFX(AudioManager.SoundFXType.DailyReelStop);

        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.PlaySlotResultAnimation();
        }

        ApplyReward(response);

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
    private void ApplyReward(SlotSpinResponse response)
    {
        if (response.RewardAmount <= 0 || response.PlayerState == null)
        {
            return;
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailySlotWin);
        GameManager gameManager = GameManager.Instance;
        GUIManager gui = GUIManager.Instance;

        switch (response.RewardType)
        {
            case InAppType.Cash:
                AnalyticsManager.AddEarnings(response.RewardAmount, true);
                gameManager.Cash = response.PlayerState.Cash;
                gui.UpdateCash(response.PlayerState.Cash);
                break;
            case InAppType.Spins:
                gameManager.Spins = response.PlayerState.Spins;
                gui.UpdateSpins(response.PlayerState.Spins);
                SpinBar.Instance.UpdateSpinsBarVisual(response.PlayerState.Spins);
                break;
            case InAppType.SlotSpins:
                break;
        }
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

    private void RaiseCoinAmountChange()
    {
        if (OnCoinAmountChange != null)
        {
            OnCoinAmountChange(CoinCount);
        }
    }

    #endregion
}
