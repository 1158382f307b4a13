/*
 * Part of the start: the popups both scenes hold (message, confirmation, error messages), as their
 * scene files would hold them. Each popup's object stays on; its panel shows when asked.
 */
using UnityEngine;
using UnityEngine.UI;

static class Popups
{
	public static void Build(Transform canvas)
	{
		GameObject messageObject = Ui.Rect(canvas, "MessagePopup", 0, 0, 10, 10);
		MessagePopup message = messageObject.AddComponent<MessagePopup>();
		message.panel = Ui.Panel(messageObject.transform, "MessagePanel", 0, 0, 600, 400);
		message.messageText = Ui.Text(message.panel.transform, "MessageText", 0, 60, 560, 240, "");
		message.okButton = Ui.Button(message.panel.transform, "OK", 0, -140, 200, 80, "OK", null);
		message.panel.SetActive(false);

		GameObject confirmObject = Ui.Rect(canvas, "ConfirmationPopup", 0, 0, 10, 10);
		ConfirmationPopupMessage confirm = confirmObject.AddComponent<ConfirmationPopupMessage>();
		confirm.panel = Ui.Panel(confirmObject.transform, "ConfirmationPanel", 0, 0, 600, 400);
		confirm.messageText = Ui.Text(confirm.panel.transform, "QuestionText", 0, 60, 560, 240, "");
		confirm.yesButton = Ui.Button(confirm.panel.transform, "Yes", -130, -140, 200, 80, null, null);
		confirm.yesLabel = Ui.Text(confirm.yesButton.transform, "Label", 0, 0, 200, 80, "Yes");
		confirm.noButton = Ui.Button(confirm.panel.transform, "No", 130, -140, 200, 80, null, null);
		confirm.noLabel = Ui.Text(confirm.noButton.transform, "Label", 0, 0, 200, 80, "No");
		confirm.panel.SetActive(false);

		new GameObject("SuccessAndErrorManager").AddComponent<SuccessAndErrorManager>();
	}
}
