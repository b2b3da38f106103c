/*
 * A 3D vector as the save files hold it, converting to and from UnityEngine.Vector3. As for
 * Vector2, the global alias below keeps plain Vector3 meaning the engine's outside this namespace.
 */
global using Vector3 = UnityEngine.Vector3;

using System;

namespace Pikuniku.Persistence
{
	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static implicit operator UnityEngine.Vector3(Vector3 v)
		{
			return new UnityEngine.Vector3(v.x, v.y, v.z);
		}

		public static implicit operator Vector3(UnityEngine.Vector3 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}
	}
}
