/*
 * Defines a mouth set with three mouth variants and maps each facial expression to one of them
 * together with a mouth behavior. GetClass writes the chosen behavior into the asset's own
 * MouthClass instance before returning it. The returned object's Behavior therefore reflects the
 * latest lookup for that variant. With overrideMouthBehavior off, each expression gets a fixed
 * OPEN or CLOSE behavior; with it on, the matching per-expression field is used.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class MouthClass
{
    public Mesh mesh;
    public Material[] materials;
    public bool FlipY;
    /// <summary>
    /// When this object is obtained through MouthSO.GetClass, this value is overwritten on every
    /// lookup, so a value entered in the inspector is replaced.
    /// </summary>
    public NewMouth.MouthBehavior Behavior;
}

[System.Serializable]
[CreateAssetMenu(fileName = "eyesSet_NAME", menuName = "NPC/Mouth Set", order = 1)]
public class MouthSO : ScriptableObject
{
    public MouthClass
        MouthNeutral,
        MouthHappy,
        MouthSad;

    [Space] 
    public bool overrideMouthBehavior = false;
    /// <summary>
    /// Shown in the inspector only while overrideMouthBehavior is on; each field supplies the
    /// behavior for the expression in its name.
    /// </summary>
    [ShowIf("overrideMouthBehavior", true)] public NewMouth.MouthBehavior
        behavior_closed,
        behavior_cute,
        behavior_excited,
        behavior_happy,
        behavior_mad,
        behavior_none,
        behavior_passive,
        behavior_surprised,
        behavior_sad,
        behavior_desperate,
        behavior_angry;

    public string Name = "New Eyes Set";
    public MouthClass GetClass(expressionEnum expression)
    {
        switch (expression)
        {
            case expressionEnum.none:
                MouthNeutral.Behavior = (overrideMouthBehavior) ? behavior_none : NewMouth.MouthBehavior.CLOSE;
                return MouthNeutral;
            case expressionEnum.closed:
                MouthNeutral.Behavior = (overrideMouthBehavior) ? behavior_closed : NewMouth.MouthBehavior.CLOSE;
                return MouthNeutral;
            case expressionEnum.surprised:
                MouthNeutral.Behavior = (overrideMouthBehavior) ? behavior_surprised : NewMouth.MouthBehavior.OPEN;
                return MouthNeutral;
            case expressionEnum.happy:
                MouthHappy.Behavior = (overrideMouthBehavior) ? behavior_happy : NewMouth.MouthBehavior.OPEN;
                return MouthHappy;
            case expressionEnum.mad:
                MouthSad.Behavior = (overrideMouthBehavior) ? behavior_mad : NewMouth.MouthBehavior.OPEN;
                return MouthSad;
            case expressionEnum.cute:
                MouthNeutral.Behavior = (overrideMouthBehavior) ? behavior_cute : NewMouth.MouthBehavior.OPEN;
                return MouthNeutral;
            case expressionEnum.passive:
                MouthNeutral.Behavior = (overrideMouthBehavior) ? behavior_passive : NewMouth.MouthBehavior.CLOSE;
                return MouthNeutral;
            case expressionEnum.excited:
                MouthHappy.Behavior = (overrideMouthBehavior) ? behavior_excited : NewMouth.MouthBehavior.OPEN;
                return MouthHappy;
            case expressionEnum.sad:
                MouthSad.Behavior = (overrideMouthBehavior) ? behavior_sad : NewMouth.MouthBehavior.OPEN;
                return MouthSad;
            case expressionEnum.desperate:
                MouthSad.Behavior = (overrideMouthBehavior) ? behavior_desperate : NewMouth.MouthBehavior.OPEN;
                return MouthSad;
            case expressionEnum.angry:
                MouthSad.Behavior = (overrideMouthBehavior) ? behavior_angry : NewMouth.MouthBehavior.CLOSE;
                return MouthSad;
        }
        // Used for enum values outside the cases, and returns Neutral without changing its
        // Behavior.
        return MouthNeutral;
    }
}
