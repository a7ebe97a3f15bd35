namespace PirateKings.Input {

	/// <summary>
	/// Which input an input manager lets through.
	/// </summary>
	public enum InputMode {
		/// <summary>No input.</summary>
		None,
		/// <summary>GUI input only.</summary>
		GuiOnly,
		/// <summary>Game world input only.</summary>
		GameWorldOnly,
		/// <summary>GUI and game world input.</summary>
		All,
		/// <summary>Older name of All.</summary>
		enabled = All,
		/// <summary>Older name of GuiOnly.</summary>
		uiEnabled = GuiOnly
	}
}
