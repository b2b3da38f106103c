/*
 * The two players' cameras in co-op, reached through SplitCamera.S. The view is split while the second
 * camera's focus lies outside the first camera's view, merged otherwise.
 */
using UnityEngine;

namespace Pikuniku.SplitCamera
{
    public class SplitCamera : MonoBehaviour
    {
        public static SplitCamera S;

        public PikuCamera PikuCamera1;
        public PikuCamera PikuCamera2;

        public SplitCameraState State = SplitCameraState.Merged;

        void Awake()
        {
            S = this;
        }

        void LateUpdate()
        {
            if (PikuCamera1 == null || PikuCamera2 == null || PikuCamera1.camComp == null || PikuCamera2.camRig == null)
            {
                return;
            }

            PikuCamera1.UpdateRect();
            State = PikuCamera1.Contains(PikuCamera2.camRig.position) ? SplitCameraState.Merged : SplitCameraState.Split;
        }
    }
}
