/*
 * Turns a single-finger touch into one of four direction events. A touch counts only if it begins
 * while this GameObject is the EventSystem's selected object, and it must end quickly and far
 * enough away. Start scales the minimum distance to the screen width. Update records the start
 * time and position on Began, drops the gesture on Canceled, and on Ended measures duration and
 * length before classifying the dominant axis. Subscribers attach to the public events, and each
 * event fires only if it has a listener.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Swipe : MonoBehaviour
{
    public event System.Action OnSwipeRight;
    public event System.Action OnSwipeLeft;
    public event System.Action OnSwipeUp;
    public event System.Action OnSwipeDown;

    private Vector2 fingerStartPosition = Vector2.zero;
    private float fingerStartTime = 0.0f;
    private bool isSwipe = false;

    /// <summary>
    /// Minimum travel in pixels at the reference width. Start rescales it once to the real screen.
    /// </summary>
    private float minSwipeDist = 25.0f;
    private float maxSwipeTime = 0.4f;

    public Vector2 referenceResolution = new Vector2(720,1280);

    void Start()
    {
        // Worked example: on a 1440-pixel-wide screen the threshold becomes 25 * 1440 / 720 = 50
        // pixels.
        minSwipeDist = minSwipeDist * Screen.width / referenceResolution.x;
    }

    void Update()
    {
        if (Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);

            switch (t.phase)
            {
                case TouchPhase.Began:

                    // Touches that begin while anything else is selected never arm a swipe, so
                    // later phases of that touch are ignored.
                    if (EventSystem.current.currentSelectedGameObject == gameObject)
                    {
                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPosition = t.position;
                    }
                    break;

                case TouchPhase.Canceled:
                    isSwipe = false;
                    break;

                case TouchPhase.Ended:
                    if (isSwipe)
                    {


                        float gestureTime = Time.time - fingerStartTime;
                        float gestureDist = (t.position - fingerStartPosition).magnitude;

                        // Both limits must hold: quicker than 0.4 seconds and longer than the
                        // scaled distance. A slow drag or a short tap produces no event.
                        if (gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {
                            Vector2 direction = t.position - fingerStartPosition;
                            Vector2 swipeType = Vector2.zero;

                            // The larger axis wins, and ties go to the vertical branch. For
                            // example, a direction of (30, -80) gives swipeType (0, -1) and raises
                            // OnSwipeDown.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                            {
                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            }
                            else
                            {
                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            // swipeType has exactly one nonzero component, so at most one of the
                            // four events fires per gesture.
                            if (swipeType.x != 0.0f)
                            {
                                if (swipeType.x > 0.0f)
                                {
                                    // MOVE RIGHT
                                    if (OnSwipeRight != null) OnSwipeRight();
                                }
                                else
                                {
                                    // MOVE LEFT
                                    if (OnSwipeLeft != null) OnSwipeLeft();
                                }
                            }

                            if (swipeType.y != 0.0f)
                            {
                                if (swipeType.y > 0.0f)
                                {
                                    // MOVE UP
                                    if (OnSwipeUp != null) OnSwipeUp();
                                }
                                else
                                {
                                    // MOVE DOWN
                                    if (OnSwipeDown != null) OnSwipeDown();
                                }
                            }


                        }

                        // Disarms after every ended touch, whether or not it qualified, so the
                        // next swipe must begin on this object again.
                        isSwipe = false;

                    }
                    break;
            }
        }
    }
}
