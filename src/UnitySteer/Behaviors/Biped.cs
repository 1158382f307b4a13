/*
 * A ticked vehicle that stores its velocity directly. Every assignment goes through the Velocity
 * setter, which clamps it to MaxSpeed and updates speed, target speed and the unit orientation
 * direction. Movement per tick is velocity times elapsed time.
 */
using UnityEngine;

namespace UnitySteer.Behaviors
{
	[AddComponentMenu("UnitySteer/Vehicle/Biped")]
	public class Biped : TickedVehicle
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			// The vehicle starts still each time it is enabled.
			Velocity = Vector3.zero;
		}

		float _speed;

		public override float Speed
		{
			get { return (Speedometer == null) ? _speed : Speedometer.Speed; }
		}

		Vector3 _velocity;

		public override Vector3 Velocity
		{
			get
			{
				return _velocity;
			}
			protected set
			{
				_velocity = Vector3.ClampMagnitude(value, MaxSpeed);
				_speed = _velocity.magnitude;
				TargetSpeed = _speed;
				// The zero-speed check avoids dividing by zero and gives a zero orientation.
				OrientationVelocity = (!Mathf.Approximately(_speed, 0f)) ? _velocity / _speed : Vector3.zero;
			}
		}

		protected override void SetCalculatedVelocity(Vector3 velocity)
		{
			Velocity = velocity;
		}

		protected override Vector3 CalculatePositionDelta(float deltaTime)
		{
			return Velocity * deltaTime;
		}

		protected override void ZeroVelocity()
		{
			Velocity = Vector3.zero;
		}
	}
}
