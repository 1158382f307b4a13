/*
 * Serializable data holders for friends read from friend lists and for incoming app requests.
 * Friend normalizes each name when it is set.
 */
using UnityEngine;

[System.Serializable]
public class Friend
{
    private string _name;
    public string id;
    public string name
    {
        set
        {
            // Lowercases the name and replaces the listed accented vowels and ñ with plain
            // letters, so "José Núñez" is stored as "jose nunez".
            _name = value.ToLower().Replace('á', 'a').Replace('é', 'e').Replace('í', 'i').Replace('ó', 'o').Replace('ú', 'u').Replace('ñ', 'n').Replace('ü', 'u').
                Replace('à', 'a').Replace('è', 'e').Replace('ì', 'i').Replace('ò', 'o').Replace('ù', 'u');
        }

        get
        {
            return _name;
        }
    }

    public string picture;

    public string from;
}

public class Request
{
    public string id;

    public SocialFeaturesManager.NotificationType type;

    public string senderId;

    public string senderName;

    public string reciever;

    public string title;

    public string message;

    public Request()
    {
    }
}
