/*
 * Writes the tank and steps visibility toggles into social data and saves it straight away after
 * each change.
 */
using UnityEngine;

public class SaveFriendSettingsUI : MonoBehaviour
{
    public void SaveVisibilityTankState(bool newState)
    {
        SaveLoad.socialData.mTankVisibility = newState;
        SaveLoad.SaveSocialData();
    }

    public void SaveVisibilityStepState(bool newState)
    {
        SaveLoad.socialData.mStepsVisibility = newState;
        SaveLoad.SaveSocialData();
    }
}
