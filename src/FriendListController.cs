/*
 * Lists the player's friends with their money and step totals. LoadFriends requests the friend
 * list and subscribes ActivatePanel to its update event. ActivatePanel runs one Parse user query
 * per friend id, and each continuation adds matching users to a shared list. Update drains that
 * list under the same lock on the main thread, creating one row per user. DeactivatePanel destroys
 * the rows, unsubscribes and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;
using System.Collections;
using System.Collections.Generic;

public class FriendListController : MonoBehaviour
{
    public GameObject friendsListPanel;
    public GameObject friendsItemContainer;
    public GameObject friendsHookupUiElement;

    /// <summary>
    /// Hand-off buffer between query continuations and Update. It is always locked because
    /// ContinueWith callbacks may run off the main thread, where Unity objects cannot be
    /// instantiated.
    /// </summary>
    private List<ParseObject> friends;

    void Awake()
    {
        friends = new List<ParseObject>();
    }

    public void LoadFriends()
    {
        SocialFeaturesManager.Instance.GetFriends();
        SocialFeaturesManager.Instance.FriendListUpdated += ActivatePanel;

    }
    // Update is called once per frame
    void Update()
    {
        lock (friends)
        if (friends != null && friends.Count > 0)
        {
            friendsListPanel.SetActive(true);
            int pos = 0;
            foreach (ParseObject user in friends)
            {
                GameObject go = (GameObject)Instantiate(friendsHookupUiElement, Vector3.zero, Quaternion.identity);
                // A linear scan matches the user's facebookId against the social manager's
                // friends. If none matches, the row gets only money and steps.
                for(int i =0;i<SocialFeaturesManager.Instance.friends.Count;i++)
                {
                    if(user["facebookId"].ToString()==SocialFeaturesManager.Instance.friends[i].id.ToString())
                    {
                        go.GetComponent<FriendsHookUpUIElement>().SetName(SocialFeaturesManager.Instance.friends[i].name);
                        go.GetComponent<FriendsHookUpUIElement>().SetID(SocialFeaturesManager.Instance.friends[i].id);
                        go.GetComponent<FriendsHookUpUIElement>().SetImage(SocialFeaturesManager.Instance.friends[i].picture);
                    }
                }
                go.GetComponent<FriendsHookUpUIElement>().setMoney(user["totalMoney"].ToString());
                go.GetComponent<FriendsHookUpUIElement>().setSteps(user["totalSteps"].ToString());
                go.transform.SetParent(friendsItemContainer.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                pos++;

            }
            // The buffer is emptied inside the lock, so each fetched user becomes one row; results
            // arriving later are drawn on a later frame.
            friends.RemoveRange(0, friends.Count);
        }
    }

    public void ActivatePanel(bool success)
    {
        if (success)
        {
            if (SocialFeaturesManager.Instance.friends.Count > 0)
            {
                // Height is 128 per friend, so 5 friends give a 640-unit container. It is sized
                // before any rows exist.
                friendsItemContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(friendsItemContainer.GetComponent<RectTransform>().rect.width, 128 * (SocialFeaturesManager.Instance.friends.Count));
                for(int i=0;i< SocialFeaturesManager.Instance.friends.Count;i++)
                {
                    ParseQuery<ParseUser> query = ParseUser.Query.WhereEqualTo("facebookId", SocialFeaturesManager.Instance.friends[i].id);
                    
                    // Queries run concurrently, so rows appear in whatever order their results
                    // arrive.
                    query.FindAsync().ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            if (t.IsFaulted)
                            {
                                // A failed query reports code 0 and returns, while the other
                                // friends' queries keep running.
                                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantFillFriendList, 0);
                                return;
                            }
                        }


                        IEnumerable<ParseUser> results = t.Result;
                        lock (friends)
                        foreach (ParseObject x in results)
                        {

                            friends.Add(x);
                        }

                    });
                }
                
            }
            else
                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantFillFriendList, 1);
        }
        else
            SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantFillFriendList, 0);
    }

    public void DeactivatePanel()
    {
        DestroyObjects();
        UiController.Instance.ChangeState(GameState.OnFriendsMenu);
        SocialFeaturesManager.Instance.FriendListUpdated -= ActivatePanel;
        friendsListPanel.SetActive(false);
    }

    private void DestroyObjects()
    {
        // Children are walked from the last index down to 0, so the index stays valid for every
        // GetChild call.
        int childCount = friendsItemContainer.transform.childCount - 1;
        while (childCount >= 0)
        {
            Destroy(friendsItemContainer.transform.GetChild(childCount--).gameObject);
        }
    }
}
