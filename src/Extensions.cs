/*
 * Extension helpers for asset setup. NewSyringe and SwapMaterials give an object's renderers new
 * materials by position, and SwapTexture replaces a material's main texture; all three return
 * their receiver so calls can be chained. The rest scale floats, convert 0–255 colours to Unity's
 * 0–1 range and set tooltip override text.
 */
using Rewired.ComponentControls.Effects;
using RoR2;
using RoR2.UI;
using UnityEngine;

namespace Escanor
{
    static class Extensions
    {
        /// <summary>
        /// Needs at least three materials: m[0] goes to the first active child mesh renderer, m[1]
        /// to the root's trail and m[2] to the root's particle renderer.
        /// </summary>
        public static GameObject NewSyringe(this GameObject g, params Material[] m)
        {
            g.GetComponentsInChildren<MeshRenderer>(false)[0].material = m[0];
            g.GetComponent<TrailRenderer>().material = m[1];
            g.GetComponent<ParticleSystemRenderer>().material = m[2];
            return g;
        }

        public static Material SwapTexture(this Material m, Texture2D t)
        {
            m.mainTexture = t;
            return m;
        }
        
        /// <summary>
        /// m must have at least as many entries as there are renderers, matched by index; null
        /// entries leave that renderer's material as it is.
        /// </summary>
        public static GameObject SwapMaterials(this GameObject g, Material[] m)
        {
            var renderers = g.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                if (m[i])
                    renderers[i].material = m[i];
            }
            return g;
        }

        /// <summary>
        /// With the default multiplier, 0.25f.Mult() gives 25.
        /// </summary>
        public static float Mult(this float f,  float mult = 100f) => f * mult;

        /// <summary>
        /// Example: (255, 128, 0) becomes (1, about 0.502, 0); the three-argument constructor sets
        /// alpha to 1.
        /// </summary>
        public static Color ToRGB255(this Color c) => new Color(c.r / 255f, c.g / 255f, c.b/ 255f);
        public static void SetStrings(this TooltipProvider t, string title, string body)
        {
            t.overrideTitleText = title;
            t.overrideBodyText = body;
        }
    }
}
