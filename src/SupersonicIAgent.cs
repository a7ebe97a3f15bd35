public interface SupersonicIAgent
{
	void start( );
	
	
	void onResume( );
	
	
	void onPause( );
	
	void setAge( int age);
	
	void setGender( string gender);
	
	void initRewardedVideo( string appKey, string userId);
	
	/// <summary>
	/// Two overloads: without a name and with placementName; getPlacementInfo describes how names
	/// resolve.
	/// </summary>
	void showRewardedVideo( );

	bool isRewardedVideoAvailable();

	void showRewardedVideo(string placementName);

	// this method will return a Placement by its name and , in this case, PlacementName is written in the method call 
	// if user doesnt provide any placement name , in this case the returned placement will be the DEFAULT 
	// if the user provided a name which doesnt belongs to any of the placements, the returned placement will be null
	SupersonicPlacement getPlacementInfo(string name);
	
	void initInterstitial( string appKey, string userId);
	void showInterstitial( );
	bool isInterstitialAdAvailalbe( );
	
	void initOfferwall( string appKey, string userId);
	void showOfferwall( );
	bool isOfferwallAvailable( );
	/// <summary>
	/// Returns void, so credits arrive some other way than a return value.
	/// </summary>
	void getOfferwallCredits( );
	
}
