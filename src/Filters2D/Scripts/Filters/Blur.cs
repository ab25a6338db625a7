/*
 * Blurs a single sprite by creating a material from the Filters2D/Blur shader and feeding it the
 * intensity, a mip LOD level, and the sprite's rectangle and pivot within its texture. The
 * property setters, OnValidate and every OnWillRenderObject mark the state dirty and call
 * UpdateShader. UpdateShader returns early when there is no material, when the target is a UI
 * graphic, or when no sprite is set.
 */
using UnityEngine;

namespace DorviRo.Filters2D
{
    [AddComponentMenu("Filters2D/Blur")]
    public class Blur : AFilter
    {
        [SerializeField]
        private float intensity = 0.3f;

        /// <summary>
        /// Mip level read by the shader. It only has an effect when the sprite texture has mipmaps,
        /// which OnValidate checks.
        /// </summary>
        [SerializeField, Range(0, 3)]
        private int lodValue = 0;

        private bool isDirty;

        public float Intensity
        {
            get { return intensity; }
            set
            {
                intensity = value;
                isDirty = true;
                UpdateShader();
            }
        }

        public int LODValue
        {
            get { return lodValue; }
            set
            {
                lodValue = value;
                isDirty = true;
                UpdateShader();
            }
        }

        protected override void Start()
        {
            // Replaces the base Start without calling it; only sprite targets get a material here.
            if (!_started)
            {
                Setup();

                if (!_isCameraFilter)
                {
                    SetupSpriteCustomMaterial(Shader.Find("Filters2D/Blur"));
                }

                _started = true;
            }

            // Runs even when already started, so calling Start again sends the parameters again.
            UpdateShader();
        }

        private void OnValidate()
        {
            if (intensity < 0f)
            {
                intensity = 0f;
            }

            if (lodValue < 0)
            {
                lodValue = 0;
            }
            else if (lodValue > 0 && _renderer is SpriteRenderer && (_renderer as SpriteRenderer).sprite != null && (_renderer as SpriteRenderer).sprite.texture.mipmapCount == 1)
            {
                // Warns only when LOD is above zero and the sprite texture has a single mip level,
                // because a higher LOD then has no smaller levels to sample.
                Debug.LogWarning("Make sure you have enabled mip mapping on your sprite to use the LOD value.");
            }

            isDirty = true;
            UpdateShader();
        }

        private void OnWillRenderObject()
        {
            // Unity calls this for each camera that renders the object, so sprite changes such as
            // animation frames are sent every frame.
            isDirty = true;
            UpdateShader();
        }

        protected override void UpdateShader()
        {
            if (!isDirty || _customMaterial == null)
            {
                return;
            }

            Vector4 rect = Vector4.zero;
            Vector4 pivot = Vector4.zero;

            if (_isUIElement)
            {
                Debug.LogWarning("Can't add blur to a canvas element.", gameObject);
                return;
            }

            if (!(_renderer is SpriteRenderer) || (_renderer as SpriteRenderer).sprite == null)
            {
                return;
            }

            Sprite sprite = (_renderer as SpriteRenderer).sprite;

            // Converts the sprite's pixel rectangle to fractions of its texture. A 32x32 sprite at
            // (64, 0) in a 128x128 texture gives (0.5, 0, 0.25, 0.25).
            rect = new Vector4(sprite.rect.x / sprite.texture.width, sprite.rect.y / sprite.texture.height,
                               sprite.rect.width / sprite.texture.width, sprite.rect.height / sprite.texture.height);

            // Scales the pivot, in pixels from the corner of the sprite rectangle, by the texture
            // size the same way: (16, 16) in a 128x128 texture gives (0.125, 0.125).
            pivot = new Vector4(sprite.pivot.x / sprite.texture.width, sprite.pivot.y / sprite.texture.height, 0f, 0f);

            _customMaterial.SetInt("_LODValue", lodValue);
            _customMaterial.SetFloat("_Intensity", intensity);
            _customMaterial.SetVector("_Rect", rect);
            _customMaterial.SetVector("_Pivot", pivot);
        }

        public override void CopyEffect(AFilter from)
        {
            // Expects from to be a Blur. Each setter sends values to the shader, so the shader is
            // updated twice.
            this.Intensity = (from as Blur).intensity;
            this.LODValue = (from as Blur).lodValue;
        }
    }
}
