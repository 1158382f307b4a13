/*
 * A range attribute whose default bounds are -360 to 360. The second constructor takes custom
 * bounds.
 */
using UnityEngine;

namespace UnitySteer.Attributes
{
	/// <summary>
	/// For angles in degrees that must eventually be converted to cosines. Allows inspector to
	/// use slider bar.
	/// </summary>
	public class AngleCosineAttribute : RangeAttribute
	{
		public AngleCosineAttribute() : base(-360f, 360f)
		{
		}

		public AngleCosineAttribute(float min, float max) : base(min, max)
		{
		}
	}
}
