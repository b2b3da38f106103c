/*
 * Pairs a position with a rotation and converts implicitly to either one. There is no setter, so
 * the values are fixed once constructed.
 */
using UnityEngine;

namespace TalbeLio.IK
{
	public struct PositionRotation
	{
		private Vector3 position;
		private Quaternion rotation;

		public PositionRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public static implicit operator Vector3(PositionRotation pr) 
		{
			return pr.position;
		}

		public static implicit operator Quaternion(PositionRotation pr) 
		{
			return pr.rotation;
		}
	}
}
