using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    public Vector2 referenceResolution;

    public Vector4 bounds;//left,right,down,up
    public float bounceForce;//how much will be the bounce

    public Vector4 panLimits;//left,right,down,up
    public float panSpeed;//how much will the camera move when pan
    private bool isPanning = false;//if the player is panning the camera

    public float inertiaSpeed;
    public float panDesaceleration = 1f;//how faster the camera will stop
    public float offset = 10f;//distance of the deacceleration from the touch
    private Vector3 lastPanDirection = Vector3.zero;//pan inertial direction
    private int fingerId = int.MinValue;
    private Vector3 lastTouchPosition = Vector3.zero;

    private int fingerDown = 0;

    public Vector2 pinchLimits;//pinch limit min/max
    public float pinchSpeed;//pinch speed
    public float referenceFov;//field of view to calculate the speed of pan and pinch

    [SerializeField]
    private Transform mCameraParent;
    private Camera mCamera;
    private Vector3 mCameraDefaultPosition;
    private Vector4 mPanLimits;
    private Vector4 mBounds;

    private int m_timeToOriginalZoom =0;


    void OnEnable()
    {
        mCamera = Camera.main;
        mCameraDefaultPosition = mCameraParent.transform.position;
        CalcBounds();
        mCamera.fieldOfView = referenceFov;

        StartCoroutine(OriginalZoom());
    }


    void Update()
    {
        if (Tank.Instance != null)
        {
            if (Tank.Instance.dirtyManager.DirtyPercentage == 0f)
            {
                CalcBounds();
                Pan();
                FingerDetection();
                CheckPanLimits();

                PinchZoom();
            }
        }
    }

    //Pan control
    private void Pan()
    {
        //if one finger touched the screen
        if (Input.touchCount == 1 || Input.touchCount > 2)
        {
            Touch touch = Input.GetTouch(0);
            foreach (Touch t in Input.touches)//get the finger that currently controls the pan
            {
                if (t.fingerId == fingerId)
                {
                    touch = t;
                    break;
                }
            }

            //pan following the touch
            if (touch.fingerId == fingerId && touch.phase == TouchPhase.Moved && isPanning)
            {
                Vector3 move = (Vector3)touch.position - lastTouchPosition;
                lastTouchPosition = touch.position;
                lastPanDirection = new Vector3((-move.x) * (inertiaSpeed * mCamera.fieldOfView / referenceFov) * Time.deltaTime, (-move.y) * (inertiaSpeed * mCamera.fieldOfView / referenceFov) * Time.deltaTime, 0);
                mCameraParent.transform.Translate(new Vector3((-move.x) * (panSpeed * mCamera.fieldOfView / referenceFov) * Time.deltaTime, (-move.y) * (panSpeed * mCamera.fieldOfView / referenceFov) * Time.deltaTime));
            }
        }
        else
        {
            //when ther player stop moving the finger, the pan will move based on the last position of the finger
            if (Input.touchCount == 0)
            {
                mCameraParent.transform.Translate(lastPanDirection);

                lastPanDirection.x -= panDesaceleration * Time.deltaTime * lastPanDirection.x;
                lastPanDirection.y -= panDesaceleration * Time.deltaTime * lastPanDirection.y;

                isPanning = false;
            }
        }
    }

    //detect when the player touches the screen and determine when to pan
    public void FingerDetection()
    {
        if (Tank.Instance.mIsClean && fingerDown == 0 && Input.touchCount > 0)
        {
            if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began && !isPanning)
                {
                    isPanning = true;
                    fingerId = Input.GetTouch(0).fingerId;

                    lastTouchPosition = Input.GetTouch(0).position;
                }                
            }
        }

        if (fingerDown > 0 && Input.touchCount == 0)
            fingerId = System.Int32.MinValue;

        if (fingerDown == (Input.touchCount + 1) && Input.touchCount > 0)
        {
            bool isPresent = false;

            foreach (Touch t in Input.touches)
            {
                if (t.fingerId == fingerId)
                {
                    isPresent = true;
                    break;
                }
            }
            if (!isPresent)
            {
                fingerId = Input.GetTouch(0).fingerId;
                lastTouchPosition = Input.GetTouch(0).position;
            }
        }

        fingerDown = Input.touchCount;
    }

    //Checks if the camera is in bounds to activate the bounce effect
    private void CheckPanLimits()
    {
        CheckBounds();

        Vector3 velocity = Vector3.zero;
        if (mCameraParent.transform.position.x < mPanLimits.x)
        {
            mCameraParent.transform.position = Vector3.SmoothDamp(mCameraParent.transform.position, new Vector3(mPanLimits.x, mCameraParent.transform.position.y, mCameraParent.transform.position.z),
                ref velocity, bounceForce * Time.deltaTime);
        }
        if (mCameraParent.transform.position.x > mPanLimits.y)
        {
            mCameraParent.transform.position = Vector3.SmoothDamp(mCameraParent.transform.position, new Vector3(mPanLimits.y, mCameraParent.transform.position.y, mCameraParent.transform.position.z),
                ref velocity, bounceForce * Time.deltaTime);
        }
        if (mCameraParent.transform.position.y < mPanLimits.z)
        {
            mCameraParent.transform.position = Vector3.SmoothDamp(mCameraParent.transform.position, new Vector3(mCameraParent.transform.position.x, mPanLimits.z, mCameraParent.transform.position.z),
               ref velocity, bounceForce * Time.deltaTime);
        }
        if (mCameraParent.transform.position.y > mPanLimits.w)
        {
            mCameraParent.transform.position = Vector3.SmoothDamp(mCameraParent.transform.position, new Vector3(mCameraParent.transform.position.x, mPanLimits.w, mCameraParent.transform.position.z),
             ref velocity, bounceForce * Time.deltaTime);
        }
    }

    //check if the camera is in bounds to stop the pan inertia when it arrive
    private void CheckBounds()
    {
        if (mCameraParent.transform.position.x < mBounds.x)
        {
            mCameraParent.transform.position = new Vector3(mBounds.x, mCameraParent.transform.position.y, mCameraParent.transform.position.z);
            lastPanDirection = Vector3.zero;
        }
        if (mCameraParent.transform.position.x > mBounds.y)
        {
            mCameraParent.transform.position = new Vector3(mBounds.y, mCameraParent.transform.position.y, mCameraParent.transform.position.z);
            lastPanDirection = Vector3.zero;
        }
        if (mCameraParent.transform.position.y < mBounds.z)
        {
            mCameraParent.transform.position = new Vector3(mCameraParent.transform.position.x, mBounds.z, mCameraParent.transform.position.z);
            lastPanDirection = Vector3.zero;
        }
        if (mCameraParent.transform.position.y > mBounds.w)
        {
            mCameraParent.transform.position = new Vector3(mCameraParent.transform.position.x, mBounds.w, mCameraParent.transform.position.z);
            lastPanDirection = Vector3.zero;
        }
    }

    //Zoom with fingures control
    public void PinchZoom()
    {
        if (Input.touchCount == 2)
        {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);

            m_timeToOriginalZoom = 20;
            // Find the position in the previous frame of each touch.
            Vector2 touch0PrevPos = touch0.position - touch0.deltaPosition;
            Vector2 touch1PrevPos = touch1.position - touch1.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touch0PrevPos - touch1PrevPos).magnitude;
            float touchDeltaMag = (touch0.position - touch1.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Change the field of view based on the change in distance between the touches.
            mCamera.fieldOfView += deltaMagnitudeDiff * (pinchSpeed * referenceResolution.x / Screen.height);

            // Clamp the field of view to make sure it's between pinchLimits.x and pinchLimits.y.
            mCamera.fieldOfView = Mathf.Clamp(mCamera.fieldOfView, pinchLimits.x, pinchLimits.y);

            if (touch1.fingerId == fingerId)
                lastTouchPosition = touch1.position;
            else if (touch0.fingerId == fingerId)
                lastTouchPosition = touch0.position;

            CalcBounds();
        }
    }

    //Restarts to its original configuration
    public void ResetPosition()
    {
        mCamera.fieldOfView = referenceFov;
        mCameraParent.transform.position = mCameraDefaultPosition;
    }


    //Calc the bounds and panlimits and adjust
    private void CalcBounds()
    {
        if (mCamera == null)
        {
            mCamera = Camera.main;
        }

        mBounds = bounds;
        mPanLimits = panLimits;
    }

    private IEnumerator OriginalZoom()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            while (m_timeToOriginalZoom != 0)
            {
                m_timeToOriginalZoom--;
                yield return new WaitForSeconds(1f);
            }
            mCamera.fieldOfView = referenceFov;
        }

        
    }

}
