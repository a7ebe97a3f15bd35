using UnityEngine;
using System;

public interface IWheel {
    //notify that we finished spinning
    event Action<WheelSegmentEconomy> OnFinishSpin;

    /// <summary>
    /// Read-only; set by the wheel itself, not by callers.
    /// </summary>
    bool AddedShield { get; }

	//accessor for our persistent data
	int Cheat { get; set; }	
	
	Button WheelButton { get; }
	//is our wheel spinning?
	bool IsSpinning { get; }
	//we'll store our child containers here
	Transform AnimationContainer{ get; }
	Transform WheelMesh { get; }

	SpinBar SpinBar { get; }

	/// <summary>
	/// This is being used when we started our first ever play. Should be called before AdjustToIsland and ReceiveResult
	/// </summary>
	void FirstTimeMessage();
	/// <summary>
	/// Figure out what set of wheel economies to use
	/// </summary>
	void AdjustToIsland(PlayerIsland newIsland, WheelEconomy economy, bool immediate);

	/// <summary>
	/// Start a fast spin (with minimal animation and stop when we have a server response) to pay the
	/// player while we're in the tutorial. This is blocking until animation completes 
	/// </summary>
	void StartFastSpin(float minSpinTimeSecs);
	
	//tells our wheel when we start a spin
	void StartNormalSpin();

	void WheelValueTweenHandler();
	
	//our main function, handle the end result of our wheel spin
	void ReceiveResult(SpinWheelResponse result);

    //show and hide the wheel
    void ShowWheel();
    /// <summary>
    /// HideWheel pairs with ShowWheel; the Set...Visibility variants below skip the animation.
    /// </summary>
    void HideWheel();

    //show and hide the button
    void ShowButton();
    void HideButton();

	//show and hide the wheel has no animation transitions
	void SetWheelVisibility(bool isVisible,System.Action callback=null);

	//show and hide the button has no animation transitions
	void SetButtonVisibility(bool isVisible,System.Action callback=null);

	//show and hide the wheel and spin button together(use for compensation wheel )
	void SetWheelAndButtonVisibility(bool isVisible);

	/// <summary>
	/// callback defaults to null, like the visibility setters, so it is optional.
	/// </summary>
	void HideWheelForTutorial( System.Action callback=null );

	//a new island's wheel waits to be switched in
	bool HasQueuedWheelSwitch { get; }
	bool IsPlayingSwitchAnimation { get; }
	/// <summary>
	/// Returns a Promise so callers can chain work after the switch animation; check
	/// HasQueuedWheelSwitch first.
	/// </summary>
	Smackware.Promises.Promise PlayQueuedWheelSwitchAnimation();
}
