/*
 * Lets the player pick a picture from the Android album through Etcetera. It crops the picture to
 * a centred square, keeps it as LastSelectedPhoto and stores it as SelectedPhoto.png under the
 * persistent data path. The private constructor reloads that file when Instance is first used.
 * SelectPhoto records a callback; the plugin's chooser event then loads, crops and saves the image
 * and calls that callback once.
 */
using System;
using Prime31;
using UnityEngine;

public class DevicePhotoManager {

    private const string LAST_SELECTED_PHOTO_RELATIVE_PATH = "SelectedPhoto.png";

    private Texture2D _lastSelectedPhoto;
    private Action<DevicePhotoManager> _onPhotoSelected;
    private MonoBehaviour _coroutineBehaviour;

    private const string TEST_IMAGE_RESOURCE_PATH = "Test/Test2";
    private static DevicePhotoManager _instance = null;
    public static DevicePhotoManager Instance {
        get {
            if(_instance != null) {
                return _instance;
            }
            _instance = new DevicePhotoManager();
            return _instance;
        }
    }

    private DevicePhotoManager() {
        // Album and photo chooser results both go through the same handler.
        EtceteraAndroidManager.albumChooserSucceededEvent += OnImageLoaded;
        EtceteraAndroidManager.photoChooserSucceededEvent += OnImageLoaded;
        LoadLastSelectedPhoto();
    }

    public Texture2D LastSelectedPhoto {
        get {
            return _lastSelectedPhoto;
        }
    }

    public void SelectPhoto(Action<DevicePhotoManager> onPhotoSelected, MonoBehaviour coroutineBehaviour) {
        _onPhotoSelected = onPhotoSelected;
        _coroutineBehaviour = coroutineBehaviour;
        EtceteraAndroid.promptForPictureFromAlbum("bgImage.jpg");
    }

    private void OnImageLoaded(string imagePath) {
        Texture2D deviceTexture = EtceteraAndroid.textureFromFileAtPath(imagePath);
        SaveLastSelectedPhoto(deviceTexture);
        NotifyOnPhotoSelected();
    }

    private void SaveLastSelectedPhoto(Texture2D lastSelectedPhoto) {
        Texture2D squareTex = null;
        //landscape

        if(lastSelectedPhoto.width > lastSelectedPhoto.height) {
            squareTex = new Texture2D(lastSelectedPhoto.height, lastSelectedPhoto.height, TextureFormat.ARGB32, false, true);
            float diff = lastSelectedPhoto.width - lastSelectedPhoto.height;
            DrawingUtils.DrawTexture(lastSelectedPhoto, squareTex, new Vector2(-diff / 2, 0), false);
            // Apply uploads the pixels that DrawTexture set, since DrawTexture itself never
            // applies.
            squareTex.Apply(false, false);
        } else {
            squareTex = new Texture2D(lastSelectedPhoto.width, lastSelectedPhoto.width, TextureFormat.ARGB32, false, true);
            float diff = lastSelectedPhoto.height - lastSelectedPhoto.width;
            DrawingUtils.DrawTexture(lastSelectedPhoto, squareTex, new Vector2(0, -diff / 2), false);
            squareTex.Apply(false, false);
        }

        // The full-size source is freed once cropped, and the previous photo is destroyed before
        // it is replaced.
        UnityEngine.Object.DestroyImmediate(lastSelectedPhoto, true);

        UnityEngine.Object.Destroy(_lastSelectedPhoto);
        _lastSelectedPhoto = squareTex;
        TextureUtils.SavePNG(_lastSelectedPhoto, LAST_SELECTED_PHOTO_RELATIVE_PATH);
    }

    private void LoadLastSelectedPhoto() {
        if(TextureUtils.ExistsPNG(LAST_SELECTED_PHOTO_RELATIVE_PATH)) {
            _lastSelectedPhoto = TextureUtils.LoadPNG(LAST_SELECTED_PHOTO_RELATIVE_PATH);
        }
    }

    private void NotifyOnPhotoSelected() {
        if(_onPhotoSelected != null) {
            _onPhotoSelected(this);
            // Cleared after one call, so each SelectPhoto gets at most one notification.
            _onPhotoSelected = null;
        }
    }

    /// <summary>
    /// Frees the texture and deletes its PNG, so nothing is reloaded the next time the manager is
    /// created.
    /// </summary>
    public void ClearLastSelectedPhoto() {
        UnityEngine.Object.Destroy(_lastSelectedPhoto);
        _lastSelectedPhoto = null;
        TextureUtils.DeletePNG(LAST_SELECTED_PHOTO_RELATIVE_PATH);
    }
}
