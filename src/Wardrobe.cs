/*
 * Animates two wardrobe doors by scaling them on X when an ActionModule activates. Each activation
 * toggles between OPEN and CLOSED, disables the module, and enables this component so Update
 * tweens the doors over DoorsDuration. When the tween completes, the component disables itself and
 * re-enables the module, so no activation can interrupt a running tween.
 */
using UnityEngine;

public class Wardrobe : MonoBehaviour 
{
	public enum WardrobeState { CLOSED, OPEN }

	[ReadOnlyAttribute]public WardrobeState CurrentState;
	public Transform LeftDoor;
	public Transform RightDoor;

	private float CurrentTime;
	public float DoorsDuration = 0.5f;

    public ActionModule am;

    /// <summary>
    /// A door opens by shrinking its X scale to 0.2; the right door is mirrored through negative X.
    /// </summary>
    private Vector3 LeftOpen = new Vector3(0.2f, 1f, 1f); 

    private Vector3 RightOpen = new Vector3(-0.2f, 1f, 1f); 

    private Vector3 LeftClosed = new Vector3(1f, 1f, 1f);

    private Vector3 RightClosed = new Vector3(-1f, 1f, 1f);


	// Use this for initialization
	void Start () 
	{
		am.Event_Activation += OnActivation;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float lerp;
		switch (CurrentState)
		{
            case WardrobeState.OPEN:
                // Progress from 0 to 1: with DoorsDuration 0.5 and 0.25 s elapsed, lerp is 0.5.
                // Reaching 1 ends the tween on that frame.
                lerp = CurrentTime/DoorsDuration;
                if (lerp >= 1) 
                {
                    lerp = 1;
                    OnOpenEnd();
                }
                else CurrentTime += Time.deltaTime;

                LeftDoor.localScale = Vector3.Lerp(LeftClosed, LeftOpen, EasingFunction.EaseOutQuart(0f, 1f, lerp));
                RightDoor.localScale = Vector3.Lerp(RightClosed, RightOpen, EasingFunction.EaseOutQuart(0f, 1f, lerp));
            break;

            case WardrobeState.CLOSED:
                lerp = CurrentTime/DoorsDuration;
                if (lerp >= 1)
                {
                    lerp = 1;
                    OnCloseEnd();
                }
                else CurrentTime += Time.deltaTime;
                
                // Closing uses a bounce ease, while opening uses a quartic ease-out.
                LeftDoor.localScale = Vector3.Lerp(LeftOpen, LeftClosed, EasingFunction.EaseOutBounce(0f, 1f, lerp));
                RightDoor.localScale = Vector3.Lerp(RightOpen, RightClosed, EasingFunction.EaseOutBounce(0f, 1f, lerp));
            break;
		}
	}

	void OnActivation (NPC npc, int param)
	{
        // Further activations are blocked until OnOpenEnd or OnCloseEnd re-enables the module.
        am.Disable();
		if (CurrentState == WardrobeState.OPEN) Close();
		else Open();
	}

	void Open ()
	{
		CurrentState = WardrobeState.OPEN;
		CurrentTime = 0f;
		this.enabled = true;
	}

	void Close ()
	{
		CurrentState = WardrobeState.CLOSED;
		CurrentTime = 0f;
		this.enabled = true;
	}

	void OnOpenEnd ()
	{
		this.enabled = false;
		am.Enable();
	}

	void OnCloseEnd ()
	{
		this.enabled = false;
		am.Enable();
	}
}
