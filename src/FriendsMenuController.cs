/*
 * Friends menu that shows the saved steps and tank visibility flags on its toggles, and routes its
 * buttons to invites, login, the hookup and friend list states, or back to the tank. Save writes
 * the toggles into social data and persists them; Close keeps the saved flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsMenuController : MonoBehaviour
{
    public Toggle currentStepVisibility;
    public Toggle tankVisibility;

    public void OnEnable()
    {
        // Values are reloaded on every enable, so toggle changes closed without saving are
        // discarded.
        currentStepVisibility.isOn = SaveLoad.socialData.mStepsVisibility;
        tankVisibility.isOn = SaveLoad.socialData.mTankVisibility;
    }

    public void InviteFriendsButtonClick()
    {
        SocialFeaturesManager.Instance.InviteFriends(SocialFeaturesManager.SocialMediaType.Facebook);
    }

    public void FriendsButtonClick()
    {
        SocialFeaturesManager.Instance.requestLogin();
    }

    public void FriendsHookupButtonClick()
    {
        UiController.Instance.ChangeState(GameState.OnHookUpMenu);
    }

    public void CloseFriendPanel()
    {
        UiController.Instance.ChangeState(GameState.FishTankWithMenu);
        this.gameObject.SetActive(false);
    }

    public void SaveFriendVisibilityOptions()
    {
        SaveLoad.socialData.mTankVisibility = tankVisibility.isOn;
        SaveLoad.socialData.mStepsVisibility = currentStepVisibility.isOn;
        SaveLoad.SaveSocialData();
        UiController.Instance.ChangeState(GameState.FishTankWithMenu);
        this.gameObject.SetActive(false);
    }

    public void FriendListButton()
    {
        UiController.Instance.ChangeState(GameState.OnFriendListMenu);
    }
}
