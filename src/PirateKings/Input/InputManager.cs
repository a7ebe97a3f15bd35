namespace PirateKings.Input {

	/// <summary>
	/// The game's input manager, for callers that need only the IInputManager calls: the scene's
	/// LegacyInputManager.
	/// </summary>
	public static class InputManager {

		/// <summary>
		/// The scene's LegacyInputManager, or null when there is none.
		/// </summary>
		public static IInputManager Instance {
			get { return JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance; }
		}
	}
}
