using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Hides a body's model without stopping its animator, which root motion needs to keep running.
    public static class ModelHide
    {
        public static void Set(GameObject bodyObject, bool hidden)
        {
            RoR2.ModelLocator modelLocator = bodyObject ? bodyObject.GetComponent<RoR2.ModelLocator>() : null;
            Transform model = modelLocator ? modelLocator.modelTransform : null;
            if (!model)
            {
                return;
            }
            // Passing true also reaches renderers that are inactive now, so they stay hidden if
            // they are activated later.
            foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
            {
                // forceRenderingOff leaves the GameObjects and animator active, unlike
                // deactivating them.
                renderer.forceRenderingOff = hidden;
            }
        }
    }
}
