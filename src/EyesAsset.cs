/*
 * Holds one eye mesh and material set for each facial expression, and GetClass maps an
 * expressionEnum value to the field for that expression.
 */
using UnityEngine;

[System.Serializable]
public class EyesClass
{
    public Mesh Mesh;
    public Material[] Material;
    public bool symmetry;
}

[System.Serializable]
[CreateAssetMenu(fileName = "eyesSet_NAME", menuName = "NPC/Eyes Set", order = 1)]
public class EyesAsset : ScriptableObject
{
    public string Name = "New Eyes Set";
    
    public EyesClass
        eyesNone,
        eyesClosed,
        eyesSurprised,
        eyesHappy,
        eyesMad,
        eyesCute,
        eyesPassive,
        eyesExcited,
        eyesSad,
        eyesDesperate,
        eyesAngry;
    
    public EyesClass GetClass(expressionEnum expression)
    {
        switch (expression)
        {
            case expressionEnum.none: return eyesNone;
            case expressionEnum.closed: return eyesClosed;
            case expressionEnum.surprised: return eyesSurprised;
            case expressionEnum.happy: return eyesHappy;
            case expressionEnum.mad: return eyesMad;
            case expressionEnum.cute: return eyesCute;
            case expressionEnum.passive: return eyesPassive;
            case expressionEnum.excited: return eyesExcited;
            case expressionEnum.sad: return eyesSad;
            case expressionEnum.desperate: return eyesDesperate;
            case expressionEnum.angry: return eyesAngry;
        }
        // Reached only for enum values outside the cases above, such as an integer cast to the
        // enum, so they fall back to the none set.
        return eyesNone;
    }
}
