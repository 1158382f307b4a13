/*
 * Handlers for choosing the tank background, then returning to the fish tank state. Picking a
 * device photo or reverting to the default both reload the selected background through the game
 * controller before the state change. The close and store buttons only return to the tank.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundSelect : MonoBehaviour 
{
    public Button fromGalleryButton;
    public Button fromStoreButton;
    public Button defaultButton;
    public Button closeButton;

    // Use this for initialization
    void Awake () {

        fromGalleryButton.onClick.AddListener(OnFromGalleryButtonClick);
        fromStoreButton.onClick.AddListener(OnFromStoreButtonClick);
        defaultButton.onClick.AddListener(OnDefaultButtonClick);
        closeButton.onClick.AddListener(OnCloseButtonClick);
    }

    void OnCloseButtonClick()
    {
        UiController.Instance.ChangeState(GameState.FishTank);
    }

    void OnFromGalleryButtonClick()
    {
        // The state change does not happen here; it waits for OnPhotoSelected, which the photo
        // manager is handed as a callback along with this component.
        DevicePhotoManager.Instance.SelectPhoto(OnPhotoSelected, this);
    }

    void OnPhotoSelected(DevicePhotoManager sender)
    {
        GameController.Instance.LoadSelectedBackground();
        UiController.Instance.ChangeState(GameState.FishTank);
    }

    void OnFromStoreButtonClick()
    {
        UiController.Instance.ChangeState(GameState.FishTank);
    }

    void OnDefaultButtonClick()
    {
        // The last photo is cleared first, so the reload that follows sees no selected photo.
        DevicePhotoManager.Instance.ClearLastSelectedPhoto();
        GameController.Instance.LoadSelectedBackground();
        UiController.Instance.ChangeState(GameState.FishTank);
    }
}
