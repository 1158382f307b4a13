/*
 * One friend row, showing name, network, steps, money and a picture downloaded from a URL, and
 * holding the friend id. Once AddListenerToToggle is called, the toggle forwards checks and
 * unchecks to the hookup controller. It switches itself back off when the controller refuses an
 * add.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FriendsHookUpUIElement : MonoBehaviour
{
    public Image _image;
    public Text _name;
    public Text _steps;
    public Text _socialNetwork;
    public FriendsHookupController _hookupController;
    public Toggle toggle;
    public Text _money;
    private string _id;

    public void SetName(string name)
    {
        _name.text = name;
    }

    public void SetSocialNetwork(string network)
    {
        _socialNetwork.text = network;
    }

    public void SetImage(string url)
    {
        StartCoroutine(LoadImage(url, value =>
        {
            // A failed download passes null, and a null Unity object tests false, so the current
            // image is kept.
            if (value)
            {
                _image.sprite = value;
            }
        }));
    }

    IEnumerator LoadImage(string path, System.Action<Sprite> newSprite)
    {
        WWW www = new WWW(path);
        yield return www;

        if (www.error == null)
        {
            // The starting 128x128 size is replaced when LoadImageIntoTexture loads the downloaded
            // image into it.
            Texture2D texture = new Texture2D(128, 128, TextureFormat.RGB565, false);
            www.LoadImageIntoTexture(texture);
            newSprite(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f));
        }
        else
        {
            Debug.Log("error loading the image");
            newSprite(null);
        }
        www.Dispose();
    }

    public string GetID()
    {
        return _id;
    }

    public void SetID(string id)
    {
        _id = id;
    }

    public void AddListenerToToggle()
    {
        toggle.onValueChanged.AddListener(AddToFriendsHookup);
    }

    public void AddToFriendsHookup(bool value)
    {
        if (value)
        {
            if (!_hookupController.AddFriend(_id))
            {
                // Setting isOn to false raises onValueChanged again with false, which calls
                // DeleteFriend. That call finds no slot for this id and changes nothing.
                toggle.isOn = false;
            }
        }
        else
        {
            _hookupController.DeleteFriend(_id);
        }
    }

    public void setSteps(string steps)
    {
        _steps.text = "steps: "+steps;
    }

    public void setMoney(string money)
    {
        _money.text = money;
    }
}
