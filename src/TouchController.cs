/*
 * Handles pointer and device-motion input for the tank each frame. A strong gyro shake makes every
 * plant in the scene shake. On release, while a Medicine instance exists, a ray cures the first
 * sick fish it meets, or reports failure when none is hit. On press, a ray triggers any special
 * components on Item-tagged colliders. In the Playing or FishTankEditable states it also selects
 * the touched item and detects double taps. Holding past timeToStartDragging then starts a drag.
 * The fields below carry this selection and tap timing from one frame to the next.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{

    public float timeToStartDragging = 0.5f;
    public float doubleTapTime = 0.5f;

    public ParticleSystem particle;

    UiController mUiController;

    GameObject mSelectedGameObject = null;
    GameObject mLastSelectedObject = null;
    int mDoubleTapCount = 0;
    float mTimeWhenTouchAnItem;
    float mFirstTapTime;

    void Start()
    {
        // The gyro must be enabled for userAcceleration to report motion.
        Input.gyro.enabled = true;
        mUiController = UiController.Instance;
    }

    void Update()
    {

        if (Input.gyro.userAcceleration.magnitude > 2.5f)
        {
            // Runs on every frame the threshold is exceeded, so a sustained shake calls
            // ShakePlants repeatedly.
            ShakePlants();
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Release is handled as a medicine drop only while a Medicine instance exists. Every
            // hit along a 200-unit ray is examined.
            if (Medicine.Instance)
            {
                
                bool isOnMedic = false;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction, 200.0f);
                foreach (RaycastHit hit in hits)
                {
                    Fish fish = hit.collider.gameObject.GetComponent<Fish>();

                    if (fish != null)
                    {
                        // isOnMedic limits the cure to one sick fish even when the ray passes
                        // through several. Fish in any other state are skipped.
                        if (!isOnMedic && fish.CurrentState == FishStates.Sick)
                        {
                            isOnMedic = true;
                            Medicine.Instance.Success();
                            fish.ChangeState(FishStates.Happy);
                            fish.SetSatiated();
                        }
                    }
                }
                if (!isOnMedic)
                {
                    Medicine.Instance.Failed();
                }
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction, 200.0f);
            foreach (RaycastHit hit in hits)
            {
                // Each Item-tagged hit has every special component on its own collider triggered.
                // One collider may carry several of them.
                if (hit.collider.gameObject.tag == "Item")
                {
                    if(hit.collider.GetComponent<LuckyItem>() != null)
                    {
                        hit.collider.GetComponent<LuckyItem>().Reward();
                    }

                    if(hit.collider.gameObject.GetComponent<BubbleParticle>() != null)
                    {
                        hit.collider.gameObject.GetComponent<BubbleParticle>().Pop();
                    }

                    if (hit.collider.GetComponent<HermitShell>() != null)
                    {
                        hit.collider.GetComponent<HermitShell>().Reward();
                    }
                    if (hit.collider.GetComponent<TreasureChest>() != null)
                    {
                        hit.collider.GetComponent<TreasureChest>().GetClick();
                    }

                    if (hit.collider.GetComponent<MagicOyster>())
                    {
                        hit.collider.GetComponent<MagicOyster>().GetClick();
                    }

                    if (hit.collider.GetComponent<Bulbs>())
                    {
                        hit.collider.GetComponent<Bulbs>().GetFood();
                    }

                    // Only in these two states is an item selected, and the break below stops at
                    // the first item. In other states the loop keeps triggering specials on every
                    // hit.
                    if (mUiController.State == GameState.Playing || mUiController.State == GameState.FishTankEditable)
                    {

                        Item itemTouched = hit.collider.GetComponent<Item>();
                        if (itemTouched == null) itemTouched = hit.collider.GetComponentInParent<Item>();

                        if (itemTouched != null)
                        {
                            itemTouched.TouchItem();
                            particle.transform.position = itemTouched.transform.position;
                            particle.Play();
                            mSelectedGameObject = itemTouched.gameObject;
                            mTimeWhenTouchAnItem = Time.time;
                            // Worked example: a first tap at t=1.0 raises the count to 1 and
                            // records the object and time. A second tap on the same object at
                            // t=1.3 is within 0.5, so the count reaches 2 and DoubleTap fires. If
                            // that second tap came at t=1.7 instead, the count resets first and
                            // the tap becomes a new first tap.
                            if (Time.time - mFirstTapTime >= doubleTapTime) mDoubleTapCount = 0;
                            ++mDoubleTapCount;
                            if (mDoubleTapCount > 1)
                            {
                                if (Time.time - mFirstTapTime < doubleTapTime)
                                {
                                    // A second tap on a different object within the window resets
                                    // the count without firing. The recorded object and time stay
                                    // unchanged.
                                    if (mLastSelectedObject == mSelectedGameObject)
                                    {
                                        itemTouched.DoubleTap();
                                        mLastSelectedObject = null;
                                        // Clearing the selection keeps the hold branch from
                                        // turning this double tap into a drag.
                                        mSelectedGameObject = null;
                                    }
                                }
                                mDoubleTapCount = 0;
                            }
                            else
                            {
                                mLastSelectedObject = mSelectedGameObject;
                                mFirstTapTime = Time.time;
                            }
                        }
                        break;
                    }
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // Fires once per press after timeToStartDragging seconds. The selection is cleared
            // afterwards, so later frames of the same hold do nothing.
            if (mSelectedGameObject != null && Time.time - mTimeWhenTouchAnItem > timeToStartDragging)
            {
                Item itemToDrag = null;

                // A plant flagged IsFirstTime takes precedence over the touched item, then a
                // decoration with the same flag. Only when neither exists is the selected item
                // itself dragged.
                Plant[] PlantsInScene = FindObjectsOfType<Plant>();
                foreach (Plant plant in PlantsInScene)
                {
                    if (plant.IsFirstTime)
                    {
                        itemToDrag = plant;
                        break;
                    }
                }

                if (itemToDrag == null)

                {
                    Decorative[] DecosInScene = FindObjectsOfType<Decorative>();
                    foreach (Decorative decoItem in DecosInScene)
                    {
                        if (decoItem.IsFirstTime)
                        {
                            itemToDrag = decoItem;
                            break;
                        }
                    }
                }
                // The Unity object conversion is false when the reference is null or the object is
                // destroyed.
                if (!itemToDrag)
                {
                    itemToDrag = mSelectedGameObject.GetComponent<Item>();
                }
                itemToDrag.Drag();
                mSelectedGameObject = null;
                mLastSelectedObject = null;
                mDoubleTapCount = 0;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            mSelectedGameObject = null;
        }
    }

    public void ShakePlants()
    {
        Plant[] PlantsInScene = FindObjectsOfType<Plant>();
        foreach (Plant plant in PlantsInScene)
        {
            plant.Shake();
        }
    }
}
