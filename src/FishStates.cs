/*
 * The states a fish can be in. Fish.CreateStates builds one state object per value in this order
 * and finds them by the value's number, so the order must not change.
 */
public enum FishStates
{
	WakingUp,
	Idle,
	Swimming,
	Hidden,
	Dragged,
	Spinning,
	PlayingWithBubbles,
	Jumping,
	Welcome,
	FollowingTheFinger,
	ChasingFood,
	Eating,
	SwimmingToHiddenSpot,
	LeavingHiddenSpot,
	FindingAFriend,
	WaitingForAFriend,
	PlayingWithAFriend,
	Hungry,
	Sick,
	Dead,
	Happy
}
