/*
 * Gives a villager random idle behavior. Every 1 to 6 seconds its mouth is set to babble, open or
 * closed, and unless justWalk is set its body switches between dancing and standing still. With
 * justWalk the WALK trigger fires once at Start and body updates are skipped.
 */
using UnityEngine;

public class PikuKart_Villager : MonoBehaviour
{
    private const string STRING_STILL = "STILL";
    private const string STRING_DANCE = "DANCE";
    private const string STRING_WALK = "WALK";

    int ID_STILL;
    int ID_DANCE;
    int ID_WALK;
    public NewFace face;
    public Animator animator;
    bool isDancing;
    public bool justWalk;

    float nextTick_face =5f;
    float nextTick_body =5f;
    // Start is called before the first frame update
    void Start()
    {
        // Hashes are computed once so the triggers use integer IDs.
        ID_DANCE =Animator.StringToHash(STRING_DANCE);
        ID_STILL = Animator.StringToHash(STRING_STILL);
        ID_WALK = Animator.StringToHash(STRING_WALK);
    
        nextTick_face=Time.time+Random.Range(1f, 6f);
        nextTick_body = Time.time+Random.Range(1f, 6f);

        if(justWalk)
        {
            animator.SetTrigger(ID_WALK);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Update_Face();
        if(!justWalk)
            Update_Body();
    }

    void Update_Body()
    {
        if (Time.time < nextTick_body) return;

        nextTick_body = Time.time + Random.Range(1f, 6f);

        float rdm = Random.value;

        // Each side has a 50% chance, and a trigger fires only when the state changes, so a
        // dancing villager is never retriggered to dance.
        if (rdm > .5f)
        {
            if (isDancing) return;
            isDancing = true;
            animator.SetTrigger(ID_DANCE);
        }
        else
        {
            if (!isDancing) return;
            isDancing = false;
            animator.SetTrigger(ID_STILL);
        }
    }
    void Update_Face()
    {
        if (Time.time < nextTick_face) return;

        nextTick_face = Time.time + Random.Range(1f, 6f);

        float rdm = Random.value;

        // Babble 20%, open 30%, closed 50%.
        if (rdm > .8f)
        {
            face.mouth.SetBehavior(NewMouth.MouthBehavior.BABBLE);
        }
        else if (rdm > .5f)
        {
            face.mouth.SetBehavior(NewMouth.MouthBehavior.OPEN);
        }
        else
        {
            face.mouth.SetBehavior(NewMouth.MouthBehavior.CLOSE);
        }

    }

  }
