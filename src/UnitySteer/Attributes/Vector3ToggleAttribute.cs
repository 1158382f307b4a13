/*
 * A parameterless PropertyAttribute that carries no data and only marks a field.
 */
using UnityEngine;

namespace UnitySteer.Attributes
{
    public class Vector3ToggleAttribute : PropertyAttribute
    {
        public Vector3ToggleAttribute()
        {
            
        }
    }
}
