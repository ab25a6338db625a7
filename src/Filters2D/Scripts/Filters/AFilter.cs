/*
 * Base component for 2D filters that put a custom material on a sprite renderer, a UI graphic or a
 * camera, and restore the previous material when disabled. Start runs Setup once to find which of
 * the three the object carries, then installs the material. OnEnable reinstalls it only after that
 * first Start, and OnDisable restores the previous material. Subclasses build their material in
 * their own Start and send parameters through UpdateShader. Materials created here are flagged
 * DontSave, so OnDestroy destroys them explicitly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorviRo.Filters2D
{
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public abstract class AFilter : MonoBehaviour
    {
        /// <summary>
        /// Shared by every filter instance. Setup looks it up lazily, and ResetSpriteMaterial uses
        /// it when no earlier renderer material was recorded.
        /// </summary>
        protected static Shader defaultSpriteShader;

        [SerializeField, HideInInspector]
        protected Material _customMaterial;

        /// <summary>
        /// The material the renderer or graphic had before the filter replaced it. It is serialized
        /// so it can still be restored after the scene reloads.
        /// </summary>
        [SerializeField, HideInInspector]
        protected Material _oldMaterial;

        protected Renderer _renderer;
        protected Camera _camera;
        protected MaskableGraphic _maskableGraphic;
        protected Material cameraMaterial;

        /// <summary>
        /// Setup fills these flags. _isCameraFilter is set when the object has a Camera; otherwise
        /// _isUIElement is set when it has a MaskableGraphic. _started keeps Setup from running
        /// twice.
        /// </summary>
        protected bool _isUIElement;
        protected bool _started;
        protected bool _isCameraFilter;

        protected AFilter()
        {
        }

        protected abstract void UpdateShader();

        public abstract void CopyEffect(AFilter from);

        protected virtual void OnEnable()
        {
            // Unity calls OnEnable before the first Start, when Setup has not yet found the
            // target. Only later re-enables swap the material back in.
            if (!_started)
            {
                return;
            }

            if (!_isCameraFilter)
            {
                SetupSpriteMaterial();
            }
            else
            {
                SetupCameraMaterial();
            }
        }

        protected virtual void Start() 
        {
            if (!_started)
            {
                // Setup must run before the material calls, because they branch on the flags and
                // components it fills.
                Setup();
                _started = true;

                if (!_isCameraFilter)
                {
                    SetupSpriteMaterial();
                }
                else
                {
                    SetupCameraMaterial();
                }
            }
        }

        protected virtual void OnDisable()
        {
            if (!_isCameraFilter)
            {
                ResetSpriteMaterial();
            }
            else
            {
                ResetCameraMaterial();
            }
        }

        protected virtual void OnDestroy()
        {
            if (_customMaterial != null)
            {
                // DestroyImmediate also works in edit mode, where this component runs as well.
                DestroyImmediate(_customMaterial);
            }

            if (cameraMaterial != null)
            {
                DestroyImmediate(cameraMaterial);
            }

            // Cleared so that a later Start would run Setup again.
            _started = false;
        }

        protected virtual void Setup()
        {
            // A Camera takes precedence. When one is present, the sprite and UI lookups below are
            // skipped and no old material is recorded.
            _isCameraFilter = (_camera = GetComponent<Camera>()) != null;

            if (!_isCameraFilter)
            {
                if (!defaultSpriteShader)
                {
                    defaultSpriteShader = Shader.Find("Sprites/Default");
                }

                // A UI graphic is preferred over a Renderer, so only one of _maskableGraphic and
                // _renderer is set.
                if ((_maskableGraphic = GetComponent<MaskableGraphic>()) != null)
                {
                    _isUIElement = true;
                }
                else
                {
                    _renderer = GetComponent<Renderer>();
                }

                // For UI elements this records the graphic's default material, not any material
                // assigned to it.
                _oldMaterial = _isUIElement ? _maskableGraphic.defaultMaterial : _renderer.sharedMaterial;
            }
        }

        protected virtual void SetupSpriteCustomMaterial(Shader shader)
        {
            _customMaterial = new Material(shader);
            // DontSave keeps the generated material out of the saved scene; OnDestroy destroys it.
            _customMaterial.hideFlags = HideFlags.DontSave;

            if (_isUIElement)
            {
                _maskableGraphic.material = _customMaterial;
            }
            else
            {
                _renderer.sharedMaterial = _customMaterial;
            }
        }

        protected virtual void SetupSpriteMaterial()
        {
            // Before the first Start, this runs the subclass's Start instead, which builds the
            // material. The base Start sets _started before calling back here, so the two do not
            // recurse.
            if (!_started)
            {
                Start();
            }
            else if (!_isCameraFilter)
            {
                if (_isUIElement)
                {
                    _maskableGraphic.material = _customMaterial;
                }
                else
                {
                    _renderer.sharedMaterial = _customMaterial;
                }
            }
        }

        protected virtual void ResetSpriteMaterial()
        {
            if (!_isCameraFilter)
            {
                // Unity's bool conversion is false for destroyed components, so nothing is touched
                // when the target is already gone.
                if (_maskableGraphic || _renderer)
                {
                    if (_isUIElement)
                    {
                        _maskableGraphic.material = _maskableGraphic.defaultMaterial;
                    }
                    else
                    {
                        if (_oldMaterial == null)
                        {
                            // Falls back to a fresh Sprites/Default material when no earlier
                            // renderer material was recorded.
                            _oldMaterial = new Material(defaultSpriteShader);
                        }

                        _renderer.sharedMaterial = _oldMaterial;
                    }
                }
            }
        }

        protected virtual void SetupCameraMaterial(Shader shader)
        {
            cameraMaterial = new Material(shader);
            cameraMaterial.hideFlags = HideFlags.DontSave;
            // Turns off culling and depth writes. The ZTest value is passed to the shader property
            // as it stands.
            cameraMaterial.SetInt("_Cull", 0);
            cameraMaterial.SetInt("_ZWrite", 0);
            cameraMaterial.SetInt("_ZTest", 8);
        }

        protected virtual void SetupCameraMaterial()
        {
            // Camera filters have no material to swap, so re-enabling only sends the current
            // parameters again.
            UpdateShader();
        }

        protected virtual void ResetCameraMaterial()
        {
        }
    }
}
