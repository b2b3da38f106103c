/*
 * Calls the tree's LaunchEffect every interval seconds; LastCall starts at 0, so the first call
 * happens once Time.time reaches interval.
 */
using UnityEngine;

public class TreeAutoWobble : MonoBehaviour {
    
    private float LastCall;
    public float interval = 3f;

    public TreeParticles wobble;

    void Update() {

        if(LastCall + interval <= Time.time) {
            Fire();
        }

    }

    void Fire() {
        LastCall = Time.time;
        wobble.LaunchEffect();
    }

}
