namespace PirateKings.Input {

	/// <summary>
	/// The screen direction of a swipe.
	/// </summary>
	public enum SwipeDirection {
		Up,
		Down,
		Left,
		Right
	}
}
