/*
 * A vehicle that never steers itself. Its velocity is always its forward direction times the
 * stored speed, and setting velocity throws NotSupportedException. Speed comes from an attached
 * Speedometer when there is one.
 */
using System;
using UnityEngine;

namespace UnitySteer.Behaviors
{
    [AddComponentMenu("UnitySteer/Vehicle/Passive")]
    public class PassiveVehicle : Vehicle
    {
        float _speed;

        public override float Speed
        {
            get { return (Speedometer == null) ? _speed : Speedometer.Speed; }
        }

        Vector3 _velocity;

        public override Vector3 Velocity
        {
            get { return Transform.forward * _speed; }
            protected set
            {
                throw new NotSupportedException("Cannot set the velocity directly on PassiveCehicle");
            }
        }

        void Update()
        {
            if (!CanMove) {
                _speed = 0;
            }
        }
    }
}
