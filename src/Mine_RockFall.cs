using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Drives a falling-rock animation through three triggers, and turns its collider off before the
/// fall and on once it falls. Trigger names are hashed once in Awake, so the IDs are set before any
/// Set_ call made after scene load.
/// </summary>
public class Mine_RockFall : MonoBehaviour
{
	private const string STRING_PREFALL = "PREFALL";
	private const string STRING_FALL = "FALL";
	private const string STRING_AFTERFALL = "AFTERFALL";

	int ID_PREFALL;
	int ID_FALL;
	int ID_AFTERFALL;

	public SFX_Object SFX_RockFall;

	public Animator animator;
	public Collider2D collido;
	public Transform lookTarget;

	void SetID()
	{
		ID_PREFALL = Animator.StringToHash(STRING_PREFALL);
		ID_FALL = Animator.StringToHash(STRING_FALL);
		ID_AFTERFALL = Animator.StringToHash(STRING_AFTERFALL);
	}

	void Awake()
	{
		SetID();
	}

	public void Set_Prefall()
	{
		animator.SetTrigger(ID_PREFALL);
		collido.enabled = false;
	}

	[Button]
	public void Set_Fall()
	{
		// Only the fall plays a sound; Set_AfterFall jumps to the resting state silently, with the
		// collider on.
		GameManager.SoundSystem.PlayW_SFX(SFX_RockFall,transform.position);
		animator.SetTrigger(ID_FALL);
		collido.enabled = true;
	}

	public void Set_AfterFall()
	{
		animator.SetTrigger(ID_AFTERFALL);
		collido.enabled = true;
	}
}
