// Stand-in for KinematicCharacterController's motor: placing the body and leaving the ground on request.
using UnityEngine;

namespace KinematicCharacterController
{
    public partial class KinematicCharacterMotor : MonoBehaviour
    {
        // While above zero, the CharacterMotor does not take ground.
        internal float ungroundTime;

        public void ForceUnground(float time = 0.1f) => ungroundTime = time;

        public void SetPosition(Vector3 position, bool bypassInterpolation = true) => transform.position = position;
    }
}
