/*
 * Keeps a LineRenderer threaded through a set of transforms. It refreshes the positions every
 * frame, in edit mode too, but only while the level camera contains at least one of those points.
 */
using UnityEngine ;

[ExecuteInEditMode]
public class PlantLineRenderer : MonoBehaviour
{
	public Transform [] points ;
	public LineRenderer lineRend;

	public bool CamContainsPoint()
    {
		for (int i = 0; i < points.Length; i++)
		{
			if(LevelSpecific.S.PikuCam.Contains(points[i].position))
			return true;
		}
		return false;
    }
	public void Update()
    {
        if (CamContainsPoint())
		{
			SetPoints();
		}
    }

	[ExposeInEditor(RuntimeOnly = false)]
	public void ResetRotations()
    {
		for (int i = 0; i < points.Length; i++)
		{
			// Lets the editor zero each point's local rotation.
			points[i].localEulerAngles = Vector3.zero;
		}
    }

	public void SetPoints ()
	{
		if (lineRend != null)
		{
			// The vertex count is reset to points.Length on every refresh.
			lineRend.positionCount = points.Length;
			for (int i = 0; i < lineRend.positionCount; i++)
			{
				lineRend.SetPosition(i, points[i].position);
			}
		}
	}

}
