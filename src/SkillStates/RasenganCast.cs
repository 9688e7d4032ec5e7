using EntityStates;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    // The charged rasengan keeps spinning for exactly as long as it stays charged. The orb is the
    // whole of its visible state, so it belongs to the cast. When the body state stops being a
    // rasengan state for any reason, the orb is cleared here.
    public class RasenganCast : MonoBehaviour
    {
        /// <summary>
        /// The orb is owned here so that its lifetime follows the body state, not any single skill
        /// state.
        /// </summary>
        public GameObject orb;

        EntityStateMachine bodyMachine;

        public static RasenganCast Get(GameObject body)
        {
            RasenganCast cast = body.GetComponent<RasenganCast>();
            // Reuses the existing component, so a body carries at most one cast and one orb at a
            // time.
            return cast ? cast : body.AddComponent<RasenganCast>();
        }

        public void Clear()
        {
            if (orb) Destroy(orb);

            orb = null;
        }

        void Update()
        {
            if (!orb) return;

            // The lookup result is kept, and it is retried each frame while an orb exists.
            if (!bodyMachine) bodyMachine = EntityStateMachine.FindByCustomName(gameObject, "Body");

            // A missing "Body" machine also clears the orb, so an orb never outlives a state it
            // cannot be checked against.
            if (!bodyMachine || !(bodyMachine.state is IRasenganState)) Clear();
        }

        void OnDestroy()
        {
            Clear();
        }
    }
}
