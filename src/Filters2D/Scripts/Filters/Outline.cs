/*
 * Outlines a sprite through a custom material built from the "Filters2D/Outline" shader. It passes
 * the color, thickness, fill flag and shifting, plus the sprite's rect and pivot scaled to the
 * texture size. Start does the one-time setup and then pushes the values. OnValidate and
 * OnWillRenderObject mark the filter dirty and push again. UpdateShader does nothing while it
 * isn't dirty or has no material, and it only warns for canvas elements.
 */
using UnityEngine;

namespace DorviRo.Filters2D
{
    [AddComponentMenu("Filters2D/Outline")]
    public class Outline : AFilter
    {
        [SerializeField]
        private Color color;

        [SerializeField, Range(0, 20)]
        private float thickness;

        [SerializeField]
        private bool fill = true;

        [SerializeField]
        private Vector4 shifting;

        private bool isDirty;

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
            }
        }

        public float Thickness
        {
            get { return thickness; }
            set
            {
                thickness = value;
            }
        }

        public bool Fill
        {
            get { return fill; }
            set
            {
                fill = value;
            }
        }

        public Vector4 Shifting
        {
            get { return shifting; }
            set
            {
                shifting = value;
            }
        }

        protected override void Start()
        {
            // Setup and material creation run once per component; camera filters get no sprite
            // material here.
            if (!_started)
            {
                Setup();

                if (!_isCameraFilter)
                {
                    SetupSpriteCustomMaterial(Shader.Find("Filters2D/Outline"));
                }

                _started = true;
            }

            UpdateShader();
        }

        private void OnValidate()
        {
            // Keeps edited values non-negative, since the shader gets thickness as is.
            if (thickness < 0f)
            {
                thickness = 0f;
            }

            isDirty = true;
            UpdateShader();
        }

        private void OnWillRenderObject()
        {
            // Marking dirty before each render lets values set through the properties, which don't
            // set the flag, still reach the material.
            isDirty = true;
            UpdateShader();
        }

        protected override void UpdateShader()
        {
            if (!isDirty || _customMaterial == null)
            {
                return;
            }

            if (_isUIElement)
            {
                Debug.LogWarning("Can't add outline to a canvas element.", gameObject);
                return;
            }

            Vector4 rect = Vector4.zero;
            Vector4 pivot = Vector4.zero;
            // Reads the sprite through a SpriteRenderer cast.
            Sprite sprite = (_renderer as SpriteRenderer).sprite;

            // Example: rect (32, 0, 64, 64) in a 256x128 texture gives (0.125, 0, 0.25, 0.5).
            rect = new Vector4(sprite.rect.x / sprite.texture.width, sprite.rect.y / sprite.texture.height,
                               sprite.rect.width / sprite.texture.width, sprite.rect.height / sprite.texture.height);

            // The sprite pivot is in pixels, so a pivot of (32, 32) in a 256x128 texture gives
            // (0.125, 0.25).
            pivot = new Vector4(sprite.pivot.x / sprite.texture.width, sprite.pivot.y / sprite.texture.height, 0f, 0f);

            _customMaterial.SetColor("_Color", Color);
            _customMaterial.SetFloat("_Thickness", Thickness);
            // The shader gets the flag as a float, 1 or 0.
            _customMaterial.SetFloat("_Fill", Fill?1:0);
            _customMaterial.SetVector("_Rect", rect);
            _customMaterial.SetVector("_Pivot", pivot);
            _customMaterial.SetVector("_Shifting", Shifting);
        }

        /// <summary>
        /// Expects the source to be an Outline and copies its four settings through the property
        /// setters.
        /// </summary>
        public override void CopyEffect(AFilter from)
        {
            this.Color = (from as Outline).Color;
            this.Thickness = (from as Outline).Thickness;
            this.Shifting = (from as Outline).Shifting;
            this.Fill = (from as Outline).Fill;
        }
    }
}
