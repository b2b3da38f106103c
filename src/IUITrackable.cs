/*
 * Something the action key UI (NewUIKeyAction) points at: an ActionModule or a dialogueModule.
 */
using UnityEngine;

public interface IUITrackable
{
    ActionTypeEnum GetActionType();
    Vector3 GetTrackPoint();
    TrackPosition GetTrackPosition();
    Vector3 GetOriginPoint();
}
