/*
 * The night post-processing effect's settings: how dark the night is and the light mask drawn
 * over it. Its renderer lives outside this code.
 */
using System;
using UnityEngine.Rendering.PostProcessing;

namespace Frost
{
    [Serializable]
    public sealed class Night : PostProcessEffectSettings
    {
        public FloatParameter NightValue = new FloatParameter();
        public TextureParameter MaskTexture = new TextureParameter();
    }
}
