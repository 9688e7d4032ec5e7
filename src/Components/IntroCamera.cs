/*
 * Runs a scripted camera move around a body by installing an override on that player's camera rig.
 * The caller passes the elapsed beat time to Update each frame; until a rig is claimed or Release
 * is called, Update searches for the rig that both follows and is controlled from the body. It
 * then hands that rig a Stand object, whose GetCameraState samples the keyframed shots at the
 * stored time. Release gives the rig back with a blend and destroys the Stand. Shots must be in
 * ascending time for Sample to interpolate between neighbours.
 */
using RoR2;
using System.Reflection;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
	// Owns one camera override for a scripted beat: the shot swings and rises around the body.
	public class IntroCamera
	{
		public struct Shot
		{
			public float time;
			public float yaw;
			public float distance;
			public float height;
			public float look;
			public float fov;

			public Shot(float time, float yaw, float distance, float height, float look, float fov = 60f)
			{
				this.time = time;
				this.yaw = yaw;
				this.distance = distance;
				this.height = height;
				this.look = look;
				this.fov = fov;
			}
		}

		private const float clearEnough = 0.6f;
		private static readonly FieldInfo fadeAlpha = typeof(FadeToBlackManager).GetField("alpha", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		private static readonly FieldInfo lerpCameraState = typeof(CameraRigController).GetField("lerpCameraState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

		// True once the previous scene's fade has opened almost fully.
		public static bool ScreenClear()
		{
			if (FadeToBlackManager.fadeCount > 0)
			{
				return false;
			}
			// When the alpha field cannot be found by reflection, only the fade count decides.
			return fadeAlpha == null || (float)fadeAlpha.GetValue(null) <= clearEnough;
		}

		private readonly GameObject body;
		private readonly Vector3 feet;
		private readonly Vector3 forward;
		private readonly Shot[] shots;
		private CameraRigController rig;
		private Stand stand;
		private bool released;
		private float time;

		public IntroCamera(GameObject body, Vector3 feet, Vector3 forward, params Shot[] shots)
		{
			this.body = body;
			this.feet = feet;
			forward.y = 0f;
			// The heading is flattened to the ground plane, so yaw always turns about a level
			// direction. A vertical or zero vector falls back to world forward.
			this.forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
			this.shots = shots;
		}

		public void Update(float time)
		{
			this.time = time;
			// Once released, the camera is never claimed again, even if Update keeps running.
			if (rig || released)
			{
				return;
			}
			foreach (var candidate in CameraRigController.readOnlyInstancesList)
			{
				// Rigs that already carry an override are skipped, so this never displaces another
				// override camera.
				if (candidate && candidate.target == body && !candidate.hasOverride && Own(candidate))
				{
					rig = candidate;
					rig.enableFading = false;
					stand = Stand.Create(this, body);
					// A zero blend makes the shot take over instantly.
					rig.SetOverrideCam(stand, 0f);
					return;
				}
			}
		}

		private bool Own(CameraRigController candidate)
		{
			var current = candidate.viewer ? candidate.viewer.GetCurrentBody() : null;
			// A rig can target a body that its viewer is not controlling, so ownership is checked
			// through the viewer's current body.
			return current && current.gameObject == body;
		}

		// Hands the camera back behind the character.
		public void Release(float blend)
		{
			released = true;
			if (rig)
			{
				rig.enableFading = true;
				if (stand && rig.IsOverrideCam(stand))
				{
					// The blend starts from where the shot ended.
					var kept = rig.currentCameraState;
					var back = kept;
					// The rig's current state is briefly turned to face the heading while the
					// override is cleared. The kept shot state is then written into its lerp start
					// by reflection and restored as the current state.
					back.rotation = Quaternion.LookRotation(forward);
					rig.currentCameraState = back;
					rig.SetOverrideCam(null, blend);
					if (lerpCameraState != null)
					{
						lerpCameraState.SetValue(rig, kept);
					}
					rig.currentCameraState = kept;
				}
				rig = null;
			}
			if (stand)
			{
				Object.Destroy(stand.gameObject);
			}
			stand = null;
		}

		private void GetCameraState(ref CameraState cameraState)
		{
			var shot = Sample(time);
			var look = feet + Vector3.up * shot.look;
			// With yaw 90, distance 6 and height 1.2, the camera sits 6 m to the side of the
			// heading and 1.2 m above the feet, aimed at the look height.
			var position = feet + (Quaternion.AngleAxis(shot.yaw, Vector3.up) * forward * shot.distance) + Vector3.up * shot.height;
			var outward = position - look;
			var span = outward.magnitude;
			// A 0.3 m sphere cast from the look point pulls the camera in front of world geometry,
			// but never closer than 0.8 m.
			if (span > 0.01f && Physics.SphereCast(look, 0.3f, outward / span, out var blocked, span, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
			{
				position = look + (outward / span) * Mathf.Max(0.8f, blocked.distance);
			}
			cameraState.position = position;
			cameraState.rotation = Quaternion.LookRotation(look - position);
			cameraState.fov = shot.fov;
		}

		private Shot Sample(float t)
		{
			if (shots.Length == 0)
			{
				return new Shot(0f, 0f, 6f, 1.2f, 1f);
			}
			if (t <= shots[0].time)
			{
				return shots[0];
			}
			for (var i = 1; i < shots.Length; i++)
			{
				var next = shots[i];
				if (t < next.time)
				{
					var prev = shots[i - 1];
					// SmoothStep eases the move in and out. Between shots at 1 s and 3 s, t = 1.5
					// gives a raw weight of 0.25, which becomes 0.156. The Max guards against two
					// shots sharing a time.
					var w = Mathf.SmoothStep(0f, 1f, (t - prev.time) / Mathf.Max(0.001f, next.time - prev.time));
					return new Shot(t, Mathf.Lerp(prev.yaw, next.yaw, w), Mathf.Lerp(prev.distance, next.distance, w), Mathf.Lerp(prev.height, next.height, w), Mathf.Lerp(prev.look, next.look, w), Mathf.Lerp(prev.fov, next.fov, w));
				}
			}
			// Past the last key, the final shot is held.
			return shots[shots.Length - 1];
		}

		// Feeds the shots to the rig as its override camera, and goes away with the body.
		private class Stand : MonoBehaviour, ICameraStateProvider
		{
			private IntroCamera owner;
			private GameObject body;

			public static Stand Create(IntroCamera owner, GameObject body)
			{
				var stand = new GameObject("IntroCamera").AddComponent<Stand>();
				stand.owner = owner;
				stand.body = body;
				return stand;
			}

			private void Update()
			{
				if (!body)
				{
					Object.Destroy(gameObject);
				}
			}

			public void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState)
			{
				owner.GetCameraState(ref cameraState);
			}

			/// <summary>
			/// The player cannot look around and the HUD is hidden during the shot, but movement
			/// input still reaches the body.
			/// </summary>
			public bool IsUserLookAllowed(CameraRigController cameraRigController) { return false; }
			public bool IsUserControlAllowed(CameraRigController cameraRigController) { return true; }
			public bool IsHudAllowed(CameraRigController cameraRigController) { return false; }
		}
	}
}
