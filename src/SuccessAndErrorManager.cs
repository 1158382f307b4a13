/*
 * Tells the player that something went wrong, in a message popup. Some errors have a second
 * wording (the variant); an error that must restart reloads the screen when its message closes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows each error through the shared MessagePopup, so an error raised while another message is
/// open waits behind it. The texts come from a fixed table keyed by error type. ShowErrorMessage
/// picks one wording and logs the type. For a restart, it attaches a close callback that reloads
/// the loaded level.
/// </summary>
public class SuccessAndErrorManager : MonoBehaviour
{
	public enum ErrorType
	{
		CantLoadStoreData,
		CantCreateParseAccount,
		CantLoginToParse,
		CantSaveUserData,
		CantLoadUserData,
		CantLinkFacebookAccountToParse,
		CantStartFacebookService,
		CantLoginToFacebook,
		CantSendFriendRequestNotificationFacebook,
		CantRetrieveNotificationFacebook,
		CantDeleteTheRequest,
		CantFillFriendList,
		CantAddFriendToHookupList,
		CantDeleteFriendHookup
	}

	/// <summary>
	/// Every ErrorType has an entry here, which the indexer lookup in ShowErrorMessage relies on,
	/// so a new type needs one too. Index 0 is the default wording; only CantFillFriendList has a
	/// second, the no-friends-play text read with variant 1.
	/// </summary>
	private static readonly Dictionary<ErrorType, string[]> messages = new Dictionary<ErrorType, string[]>
	{
		{ ErrorType.CantLoadStoreData, new[] { "The store could not be loaded." } },
		{ ErrorType.CantCreateParseAccount, new[] { "Your account could not be created." } },
		{ ErrorType.CantLoginToParse, new[] { "You could not be logged in." } },
		{ ErrorType.CantSaveUserData, new[] { "Your game could not be saved online." } },
		{ ErrorType.CantLoadUserData, new[] { "Your online game could not be loaded." } },
		{ ErrorType.CantLinkFacebookAccountToParse, new[] { "Your Facebook account could not be linked." } },
		{ ErrorType.CantStartFacebookService, new[] { "Facebook is not available right now." } },
		{ ErrorType.CantLoginToFacebook, new[] { "You could not log in to Facebook." } },
		{ ErrorType.CantSendFriendRequestNotificationFacebook, new[] { "Your request could not be sent." } },
		{ ErrorType.CantRetrieveNotificationFacebook, new[] { "Your requests could not be read." } },
		{ ErrorType.CantDeleteTheRequest, new[] { "The request could not be deleted." } },
		{ ErrorType.CantFillFriendList, new[] { "Your friends could not be loaded.", "None of your friends play yet." } },
		{ ErrorType.CantAddFriendToHookupList, new[] { "That friend could not be hooked up." } },
		{ ErrorType.CantDeleteFriendHookup, new[] { "That friend could not be removed." } }
	};

	private static SuccessAndErrorManager instance = null;

	/// <summary>
	/// Found by searching the scene on first use and then cached; while no such component exists it
	/// stays null and each call searches again.
	/// </summary>
	public static SuccessAndErrorManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<SuccessAndErrorManager>();
			}
			return instance;
		}
	}

	public void ShowErrorMessage(ErrorType type, int variant = 0, Restart mustRestart = Restart.None)
	{
		string[] texts = messages[type];
		// The variant is clamped into range, so it never throws. Variant 5 for CantFillFriendList
		// gives index 1, a negative variant gives index 0, and any variant for a one-text type
		// gives index 0.
		string text = texts[Mathf.Clamp(variant, 0, texts.Length - 1)];
		Debug.LogWarning("Error: " + type);
		if (mustRestart == Restart.FastRestart)
		{
			// The reload happens only when the player closes this message, after any messages
			// queued before it were closed, because MessagePopup runs the callback on close.
			MessagePopup.Instance.Show(text, () => Application.LoadLevel(Application.loadedLevelName));
		}
		else
		{
			MessagePopup.Instance.Show(text);
		}
	}
}
