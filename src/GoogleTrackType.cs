/*
 * Names four Google tracking kinds: level, event, purchased item and timing.
 */
using UnityEngine;

public enum GoogleTrackType
{
	GALevel,
	GAEvent,
	GAPurchaseItem,
	GATiming
}
