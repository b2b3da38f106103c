/*
 * Debug spawner: a left click instantiates Object_RightClick at the mouse's world position and
 * records it in ObjectsInScene, and a middle click destroys every recorded object.
 */
using UnityEngine;

public class MassSpawner : MonoBehaviour
{
	public Camera cam;

	public GameObject Object_RightClick;

	public GameObject Object_LeftClick;

	public System.Collections.Generic.List<GameObject> ObjectsInScene = new System.Collections.Generic.List<GameObject>();

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			SpawnIt(Object_RightClick, cam.ScreenToWorldPoint(Input.mousePosition));
		}
		else if (Input.GetMouseButtonDown(2))
		{
			DestroyAll();
		}
	}

	private void SpawnIt(GameObject go, Vector2 position)
	{
		// The position arrives as a Vector2, so z is dropped and every spawned object sits at z =
		// 0 whatever the camera's depth.
		GameObject item = Object.Instantiate(go, position, Quaternion.identity);
		ObjectsInScene.Add(item);
	}

	private void DestroyAll()
	{
		for (int i = 0; i < ObjectsInScene.Count; i++)
		{
			Object.Destroy(ObjectsInScene[i]);
		}
	}
}
