using UnityEngine;

namespace Pikuniku.ColourProbe
{
	/// <summary>
	/// A probe holding one colour that converts implicitly to that colour, or to a triangulation
	/// point at its world x and y that carries the probe itself.
	/// </summary>
	[ExecuteInEditMode]
	public class ColourProbe : Probe
	{
		public Color Color;

		public static implicit operator Triangulator.Geometry.Point<ColourProbe>(ColourProbe probe)
		{
			return new Triangulator.Geometry.Point<ColourProbe>(probe.transform.position.x, probe.transform.position.y, probe);
		}

		public static implicit operator Color(ColourProbe probe)
		{
			return probe.Color;
		}
	}
}
