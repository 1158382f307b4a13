/*
 * Shows tutorial hints from a queue. Callers enqueue message ids, optionally with a target object,
 * and StartTutorial shows the first. Each message dequeued is counted in PlayerPrefs and skipped
 * once its count reaches the configured limit. A message with a target opens a panel that Update
 * keeps offset from that target. Any other message goes to a popup whose close callback shows the
 * next one. The static Instance is set on Awake and cleared on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialMessageControler : MonoBehaviour
{
    public GameObject target;
    public GameObject panel;

    public float distanceX;
    public float distanceY;

    private int _message_id;

    private static TutorialMessageControler instance = null;
    public static TutorialMessageControler Instance
    {
        get { return instance; }
    }

    Queue<TutorialMessage> actions = new Queue<TutorialMessage>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
        actions.Clear();
        target = null;
    }

    void Update()
    {
        if (target != null && panel.activeInHierarchy == true)
        {
            panel.transform.position = new Vector3(target.transform.position.x + distanceX, target.transform.position.y + distanceY, target.transform.position.z);
        }
    }
        
    public class TutorialMessage
    {
        private int _id;
        public int Id { get { return _id; } }

        private GameObject _target;
        public GameObject Target { get { return _target; } }

        public TutorialMessage(int id, GameObject target = null)
        {
            _id = id;
            _target = target;
        }
    }

    public void ShowNext()
    {
        if (actions.Count > 0)
        {
            TutorialMessage message = actions.Dequeue();            
            // validation
            int numTimes = DataManager.Instance.GetNumTimesToShow(message.Id);
            int received = 0;
            string key = string.Format("TutorialKey{0}", message.Id);
            if (PlayerPrefs.HasKey(key))
            {
                received = PlayerPrefs.GetInt(key);
            }         
            
            // A limit of zero or less means no cap. Example: with a limit of 2 and a stored count
            // of 2, the message is skipped and the next queued one is shown.
            if (received >= numTimes && numTimes > 0)
            {
                Debug.Log("Already shown this too many times: " + numTimes);
                ShowNext();
                return;
            }

            // The count is raised before the message is shown, so it counts as shown even if the
            // popup is never closed.
            PlayerPrefs.SetInt(key, received+1);

            // proceed
            if (message.Target != null)
            {
                ShowTutorialButton(message.Target, message.Id);
            } else {
                ShowTutorialMessage(message.Id);
            }
        }
    }

    public void ShowTutorialButton(GameObject target, int message_id)
    {
        this.target = target;
        _message_id = message_id;
        panel.SetActive(true);
    }

    public void ShowTutorialMessage(int message_id)
	{
        if (message_id != -1)
        {
            _message_id = message_id;
        } else {
            // An id of -1 hides the panel and reuses the last stored message id for the popup
            // text.
            panel.SetActive(false);
        }
		MessagePopup.Instance.Show(DataManager.Instance.GetDialog(_message_id), ShowNext);
	}

	public void AddMessage(int message_id, GameObject target=null)
    {
        actions.Enqueue(new TutorialMessage(message_id, target));
	}

    public void StartTutorial()
    {
        ShowNext();
    }
}
