/*
 * A 2D vector as the save files hold it, converting to and from UnityEngine.Vector2. Declaring it
 * here would make a plain "Vector2" ambiguous in every file importing both UnityEngine and this
 * namespace, so the global alias below keeps plain Vector2 meaning the engine's outside this
 * namespace (an alias wins over imported namespaces).
 */
global using Vector2 = UnityEngine.Vector2;

using System;

namespace Pikuniku.Persistence
{
	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator UnityEngine.Vector2(Vector2 v)
		{
			return new UnityEngine.Vector2(v.x, v.y);
		}

		public static implicit operator Vector2(UnityEngine.Vector2 v)
		{
			return new Vector2(v.x, v.y);
		}
	}
}
