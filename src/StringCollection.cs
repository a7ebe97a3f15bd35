/*
 * Groups string constants used across the game: app identifiers, a shader property name, display
 * formats, sprite and resource path patterns, scene paths and server variable names. All are
 * const, so their values are copied into referencing code at compile time and changing one needs
 * its callers rebuilt.
 */
using UnityEngine;
using AmplifyColor;

public static class StringCollection
{
    #region App Constants
    public const string FACEBOOK_PROD_APP_ID = "YOUR_FACEBOOK_PROD_APP_ID";
    public const string FACEBOOK_DEV_APP_ID = "YOUR_FACEBOOK_DEV_APP_ID";
    public const string GPS_PROD_APP_ID = "YOUR_GPS_PROD_APP_ID";
    public const string GPS_DEV_APP_ID = "YOUR_GPS_DEV_APP_ID";

    public const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

    //The name of the app
    public const string APP_NAME = "Pirate Kings";
    //the name of our company
    public const string COMPANY_NAME = "Example Studio";

    //The bundle ID for the iPhone version of the game.
    public const string PROD_BUNDLE_ID = "com.example.cashkingmobile";
    //Cash King Mobile Dev
    public const string DEV_BUNDLE_ID = "com.example.ckmdev";

	public const string APPLE_ID = "YOUR_APPLE_APP_ID";

    #endregion

    #region Shader Properties

    //this is the Unity name of the main texture in shaders
	public const string MainTex = "_MainTex";
	
    #endregion

	#region General 

	public const string ComingSoon = "Coming Soon";
	/// <summary>
	/// Format pattern: an argument of 5 yields +5.
	/// </summary>
	public const string Addition = "+{0}";

	#endregion

	#region Sprites
	/// <summary>
	/// With arguments b, 3 and -d this yields b-3-d; the third slot fits SPRITE_DAMAGED_SUFFIX.
	/// </summary>
	public const string SPRITE_NAME_FORMAT = "{0}-{1}{2}";
	public const string SPRITE_DAMAGED_SUFFIX = "-d";
	/// <summary>
	/// {0} appears twice, so level 2 gives Sprite Collections/Islands/Level 2 Data/Level 2.
	/// </summary>
	public const string ITEM_RESOURCE_FORMAT = "Sprite Collections/Islands/Level {0} Data/Level {0}";

	public const string BUILDING_PREFIX = "b";
	
	public const string SHIP_PREFIX = "s";
	
	public const string ANIMAL_PREFIX = "a";

	public const string NATURE_PREFIX = "n";

	public const string ARTIFACT_PREFIX = "ar";
	#endregion

	#region Pirates

	public const string PIRATE_SLEEP_UNFORMATTED = "Sleep {0}";
	public const string PIRATE_STANDBY_UNFORMATTED = "Standby {0}";
	public const string PIRATE_WORKING_UNFORMATTED = "Working {0}";

	public const string PIRATE_A = "A";
	public const string PIRATE_B = "B";
	public const string PIRATE_C = "C";
	public const string PIRATE_D = "D";
	public const string PIRATE_E = "E";

	public const string NO_DECIMALS_FORMAT = "N0";

	/// <summary>
	/// Verbatim string, so $ is a literal character; n0 groups digits with no decimals, giving
	/// $12,346 for 12345.6 under en-US culture.
	/// </summary>
	public const string CASH_UNFORMATTED = @"${0:n0}";
	public const string RATE_UNFORMATTED = @"{0}/day";

	#endregion

	#region AppsFlyer
    public const string APPSFLYER_CONVERSION_DATA_RECEIVER = "didReceiveConversionData";
    public const string APPSFLYER_CONVERSION_ERROR_RECEIVER = "didReceiveConversionDataWithError";
	#endregion

	#region Unity Block

	public const string MENU_ENTRY_NAME = "Scenes/";
	/// <summary>
	/// Verbatim strings holding project-relative scene asset paths.
	/// </summary>
	public const string PRELOADER_SCENE_PATH = @"Assets/Scenes/Production/1 - Preloader.unity";
	public const string MAIN_SCENE_PATH = @"Assets/Scenes/Production/2 - Main.unity";

	#endregion

	#region server info
	/// <summary>
	/// Lowercase names paralleling Image, SpinStore and CashStore of PromotionalIconType.
	/// </summary>
	public static class PromotionalIconActionTypeABVariables
    {
		public const string ImageOnly = "image";
		public const string OpenSpinStore = "spin_store"; 
		public const string OpenCashStore = "cash_store";
	}
	#endregion
}
