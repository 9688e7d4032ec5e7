// Stand-in for RoR2's camera rig and screen fade: a camera behind the watched body, override cameras with a blend.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace RoR2
{
    public partial struct CameraState
    {
        public Quaternion rotation;
        public Vector3 position;
        public float fov;

        internal static CameraState Lerp(CameraState a, CameraState b, float t) => new CameraState
        {
            position = Vector3.Lerp(a.position, b.position, t),
            rotation = Quaternion.Slerp(a.rotation, b.rotation, t),
            fov = Mathf.Lerp(a.fov, b.fov, t),
        };
    }

    public partial interface ICameraStateProvider
    {
        void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState);
    }

    public partial class CameraRigController : MonoBehaviour
    {
        static readonly List<CameraRigController> instances = new List<CameraRigController>();
        public static readonly ReadOnlyCollection<CameraRigController> readOnlyInstancesList = instances.AsReadOnly();
        public GameObject target;
        public bool enableFading = true;
        public NetworkUser viewer { get; set; }
        public CameraState currentCameraState { get; set; }
        ICameraStateProvider overrideCam;
        CameraState lerpCameraState;
        float lerpDuration, lerpTime;

        public bool hasOverride => overrideCam != null;
        public bool IsOverrideCam(ICameraStateProvider cameraStateProvider) => overrideCam == cameraStateProvider;

        // The new camera blends in from where the view is now.
        public void SetOverrideCam(ICameraStateProvider newOverrideCam, float lerpDuration = 1)
        {
            if (newOverrideCam == overrideCam) return;
            overrideCam = newOverrideCam;
            lerpCameraState = currentCameraState;
            this.lerpDuration = lerpDuration;
            lerpTime = 0f;
            Engine.Log(newOverrideCam is Component c ? $"camera: {c.name} takes over" : $"camera: back behind the body over {lerpDuration:0.##} s");
        }

        // A shot's or a swing's kick, in degrees; the view settles back behind the body the next frame.
        internal void AddRecoil(float vertical, float horizontal)
        {
            var state = currentCameraState;
            state.rotation = state.rotation * Quaternion.Euler(vertical, horizontal, 0f);
            currentCameraState = state;
            Engine.Log($"camera: recoil {vertical:0.##} vertical, {horizontal:0.##} horizontal");
        }

        void OnEnable() => instances.Add(this);
        void OnDisable() => instances.Remove(this);

        void LateUpdate()
        {
            var state = currentCameraState;
            if (overrideCam != null) overrideCam.GetCameraState(this, ref state);
            else if (target)
            {
                // The view is a fixed follow shot, 1.5 units up and 6 back along the aim with a
                // field of view of 60, unlike RoR2, whose rig takes these from the watched body's
                // camera settings.
                var input = target.GetComponent<InputBankTest>();
                var aim = input ? input.aimDirection : target.transform.forward;
                state.rotation = Quaternion.LookRotation(aim);
                state.position = target.transform.position + Vector3.up * 1.5f - aim * 6f;
                state.fov = 60f;
            }
            lerpTime += Time.deltaTime;
            currentCameraState = lerpTime < lerpDuration ? CameraState.Lerp(lerpCameraState, state, lerpTime / lerpDuration) : state;
        }
    }

    public partial class FadeToBlackManager : MonoBehaviour
    {
        public static int fadeCount;
        // Read by reflection; black until a run starts.
        internal static float alpha = 1f;
    }
}
