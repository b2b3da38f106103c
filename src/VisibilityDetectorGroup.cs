/*
 * A set of VisibilityDetectors (its children unless given): visible while any of them is.
 */
using UnityEngine;

public class VisibilityDetectorGroup : MonoBehaviour
{
    public VisibilityDetector[] detectors;

    public bool isVisible
    {
        get
        {
            for (int i = 0; i < detectors.Length; i++)
            {
                if (detectors[i] != null && detectors[i].isVisible)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void Awake()
    {
        if (detectors == null || detectors.Length == 0)
        {
            detectors = GetComponentsInChildren<VisibilityDetector>(true);
        }
    }
}
