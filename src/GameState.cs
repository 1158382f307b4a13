/*
 * The states of the tank screen. The plain tank view has three names (FishTank, Normal, Playing)
 * for one value, and the plain states come first, so that "State <= FishTankWithMenu" means the
 * tank without any panel but the side menu.
 */
public enum GameState
{
	FishTank = 0,
	Normal = FishTank,
	Playing = FishTank,
	FishTankWithMenu,
	FishTankEditable,
	Settings,
	TankBackgroundSelect,
	OnCategorySelection,
	OnFriendsMenu,
	OnHookUpMenu,
	OnFriendListMenu,
	OnboardingPermission,
	OnboardingAllowOpenMenu,
	OnboardingOffOpenMenu,
	OnboardingAllowChallenge
}
