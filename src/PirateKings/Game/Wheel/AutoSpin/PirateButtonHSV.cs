/*
 * Reads and writes a glow amount and an HSV adjustment on a renderer's material, converting
 * between the shader properties and a PirateButtonShaderSetting. The material is fetched on first
 * use and cached for both calls.
 */
namespace PirateKings.Game.Wheel.AutoSpin {
    using UnityEngine;

    public class PirateButtonHSV : MonoBehaviour {

        [SerializeField] Renderer _buttonHueRenderer;
        private Material _buttonHueMaterial;

        private Material ButtonHueMaterial {
            get {
                if (_buttonHueMaterial == null) {
                    // Renderer.material gives this renderer its own material instance, so changes
                    // made here affect only this button.
                    _buttonHueMaterial = _buttonHueRenderer.material;
                }
                return _buttonHueMaterial;
            }
        }

        public void SetShaderSetting(PirateButtonShaderSetting value) {
            ButtonHueMaterial.SetFloat("_IllumAmount", value.bloom);
            ButtonHueMaterial.SetVector("_HSVAAdjust", value.hsvColor.ToVector4());
        }

        public PirateButtonShaderSetting GetShaderSetting() {
            float bloom = ButtonHueMaterial.GetFloat("_IllumAmount");
            Vector4 hsvColor = ButtonHueMaterial.GetVector("_HSVAAdjust");

            return new PirateButtonShaderSetting {
                bloom = bloom,
                hsvColor = new HSVColor(hsvColor.x, hsvColor.y, hsvColor.z)
            };
        }
    }
}
