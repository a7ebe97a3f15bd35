/*
 * Lists news kinds, with Attack as zero and so the default.
 */
using UnityEngine;

public enum NewsType {
	Attack,
	Steal,
	PromoUse,
	FriendFinishIsland,
	InviteFBFriend,
	AdminMessage,
	Defend
}
