/*
 * Stand-in for the UnitySteer library (UnitySteer.Behaviors): vehicles that a SteerForPoint on the
 * same object moves straight toward its TargetPoint at MaxSpeed, raising OnArrival when they get
 * there; wander and obstacle behaviours as components that can be switched on and off; and the
 * Vehicle and TickedVehicle bases that the project's Biped and PassiveVehicle derive from.
 */
using System;
using UnityEngine;

namespace UnitySteer.Behaviors
{
	public class Speedometer : MonoBehaviour
	{
		public float Speed;
	}

	public abstract class Vehicle : MonoBehaviour
	{
		public float MaxSpeed = 5f;
		public float MaxForce = 10f;
		public float ArrivalRadius = 1f;
		bool canMove = true;
		Speedometer speedometer;

		public bool CanMove
		{
			get { return canMove; }
			set { canMove = value; }
		}

		public Transform Transform { get { return transform; } }

		public Speedometer Speedometer
		{
			get { return speedometer ?? (speedometer = GetComponent<Speedometer>()); }
		}

		public abstract float Speed { get; }

		public abstract Vector3 Velocity { get; protected set; }

		public float TargetSpeed { get; set; }

		public Vector3 OrientationVelocity { get; protected set; }

		protected virtual void OnEnable() { }

		/// <summary>Halts the vehicle where it is; it stays still until it may move again.</summary>
		public void Stop()
		{
			CanMove = false;
			ZeroVelocity();
		}

		protected virtual void ZeroVelocity() { }
	}

	public abstract class TickedVehicle : Vehicle
	{
		protected abstract void SetCalculatedVelocity(Vector3 velocity);

		protected abstract Vector3 CalculatePositionDelta(float deltaTime);

		/// <summary>Each frame the enabled steering behaviours on the object choose the velocity, and the vehicle moves by it.</summary>
		void Update()
		{
			if (!CanMove)
			{
				ZeroVelocity();
				return;
			}
			Vector3 desired = Vector3.zero;
			foreach (Steering s in GetComponents<Steering>())
			{
				if (s.enabled) desired += s.DesiredVelocity(this);
			}
			SetCalculatedVelocity(desired);
			Vector3 delta = CalculatePositionDelta(Time.deltaTime);
			transform.position += delta;
			if (delta.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(delta);
			foreach (Steering s in GetComponents<Steering>())
			{
				if (s.enabled) s.CheckArrival(this);
			}
		}
	}

	public class AutonomousVehicle : TickedVehicle
	{
		Vector3 velocity;

		public override float Speed { get { return velocity.magnitude; } }

		public override Vector3 Velocity
		{
			get { return velocity; }
			protected set
			{
				velocity = Vector3.ClampMagnitude(value, MaxSpeed);
				TargetSpeed = velocity.magnitude;
				OrientationVelocity = TargetSpeed > 0 ? velocity / TargetSpeed : Vector3.zero;
			}
		}

		protected override void SetCalculatedVelocity(Vector3 v) { Velocity = v; }

		protected override Vector3 CalculatePositionDelta(float deltaTime) { return Velocity * deltaTime; }

		protected override void ZeroVelocity() { Velocity = Vector3.zero; }
	}

	public abstract class Steering : MonoBehaviour
	{
		Action<Steering> onArrival = delegate { };

		public Action<Steering> OnArrival
		{
			get { return onArrival; }
			set { onArrival = value ?? delegate { }; }
		}

		internal abstract Vector3 DesiredVelocity(Vehicle vehicle);

		internal virtual void CheckArrival(Vehicle vehicle) { }
	}

	public class SteerForPoint : Steering
	{
		Vector3 target;
		bool arrived;

		public Vector3 TargetPoint
		{
			get { return target; }
			set
			{
				target = value;
				arrived = false;
			}
		}

		internal override Vector3 DesiredVelocity(Vehicle vehicle)
		{
			Vector3 to = target - vehicle.transform.position;
			float step = vehicle.MaxSpeed * Time.deltaTime;
			if (arrived || to.magnitude < 1e-4f) return Vector3.zero;
			return to.magnitude <= step ? to / Time.deltaTime : to.normalized * vehicle.MaxSpeed;
		}

		internal override void CheckArrival(Vehicle vehicle)
		{
			if (!arrived && (target - vehicle.transform.position).magnitude <= vehicle.ArrivalRadius)
			{
				arrived = true;
				OnArrival(this);
			}
		}
	}

	/// <summary>A small drift to the side that changes now and then.</summary>
	public class SteerForWander : Steering
	{
		public float Strength = 0.1f;
		Vector3 drift;

		internal override Vector3 DesiredVelocity(Vehicle vehicle)
		{
			if (UnityEngine.Random.value < 0.05f) drift = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * Strength * vehicle.MaxSpeed;
			return drift;
		}
	}

	/// <summary>Keeps the vehicle off spheres in its way; the stand-in's tank has none to avoid.</summary>
	public class SteerForSphericalObstacles : Steering
	{
		internal override Vector3 DesiredVelocity(Vehicle vehicle) { return Vector3.zero; }
	}
}
