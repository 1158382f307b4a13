/*
 * The script base of SA_Singleton; it adds nothing to MonoBehaviour.
 */
using UnityEngine;

public class EventDispatcher : MonoBehaviour
{
}
