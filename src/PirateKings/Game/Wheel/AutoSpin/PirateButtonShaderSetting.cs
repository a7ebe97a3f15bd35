/*
 * Pairs an HSV color with a bloom value and blends both by the same t; bloom uses Mathf.Lerp,
 * which clamps t, so blending 0 to 2 at t 0.25 gives 0.5.
 */
using System;
namespace PirateKings.Game.Wheel.AutoSpin
{
    [Serializable]
    public struct PirateButtonShaderSetting
    {
        public HSVColor hsvColor;
        public float bloom;

        public static PirateButtonShaderSetting Lerp(PirateButtonShaderSetting source, PirateButtonShaderSetting target, float t)
        {
            var colorSetting = new PirateButtonShaderSetting
            {
                hsvColor = HSVColor.Lerp(source.hsvColor, target.hsvColor, t),
                bloom = UnityEngine.Mathf.Lerp(source.bloom, target.bloom, t)
            };

            return colorSetting;
        }
    }
}
