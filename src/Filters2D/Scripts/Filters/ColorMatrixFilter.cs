/*
 * Folds an ordered list of colour adjustments into one ColorMatrix4x5 and sends it to a shader. On
 * a sprite or UI element the target is the element's material; on a camera it is a material used
 * to blit the rendered image. Two flags drive UpdateShader: adjustmentsListDirty rebuilds the
 * matrix from identity using every enabled adjustment in list order, and colorMatrixDirty then
 * sends the matrix to the material. ForceUpdate, SetPreset, Clear and CopyEffect go through a
 * rebuild. ApplyHue and ApplyContrast only multiply into the current matrix, so the next rebuild
 * replaces their result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorviRo.Filters2D
{
    [AddComponentMenu("Filters2D/ColorMatrixFilter")]
    public class ColorMatrixFilter : AFilter
    {
        [SerializeField, HideInInspector]
        private bool adjustmentsListDirty;

        [SerializeField, HideInInspector]
        private bool colorMatrixDirty = true;

        /// <summary>
        /// The combined result of the adjustments, serialized with the component.
        /// </summary>
        [SerializeField, HideInInspector]
        private ColorMatrix4x5 colorMatrix;

        /// <summary>
        /// Applied in list order. Each entry carries its own matrix, which UpdateShader regenerates
        /// from the entry's values except for USER entries.
        /// </summary>
        [HideInInspector]
        public List<ColorMatrixFilterAdjustment> adjustments = new List<ColorMatrixFilterAdjustment>();

        protected override void Start()
        {
            if (!_started)
            {
                Setup();

                // UpdateShader resets and fills this matrix, so it must exist before ForceUpdate
                // runs.
                if (colorMatrix == null)
                {
                    colorMatrix = ColorMatrix4x5.Identity();
                }

                if (!_isCameraFilter)
                {
                    SetupSpriteCustomMaterial(Shader.Find("Filter2D/ColorMatrix"));
                }
                else
                {
                    SetupCameraMaterial(Shader.Find("Filter2D/ColorMatrixCamera"));
                }

                _started = true;
            }

            // Runs even when already started, forcing a full rebuild from the adjustments list.
            ForceUpdate();
        }

        private void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            // Unity calls this on camera components after rendering; the image is copied to the
            // destination through the colour matrix material.
            Graphics.Blit(src, dest, cameraMaterial);
        }

        public void SetPreset(ColorMatrixPreset newPreset)
        {
            // Clearing first makes the preset replace the current adjustments instead of extending
            // them.
            this.adjustments.Clear();
            ColorMatrixPreset.CloneAdjustmentsList(newPreset.Adjustments, this.adjustments);
            ForceUpdate();
        }

        public void Clear()
        {
            this.adjustments.Clear();
            this.colorMatrix.ToIdentity();
            this.adjustmentsListDirty = true;
            ForceUpdate();
        }

        public void ApplyHue(float value = 0)
        {
            // Combines onto the current matrix without touching the adjustments list. The hue acts
            // after what colorMatrix already holds, and the next rebuild from the list discards
            // it.
            ColorMatrix4x5 hueMatrix = ColorMatrix4x5.Identity();
            ColorMatrix4x5.createHueMatrix(value, hueMatrix);
            colorMatrix = ColorMatrix4x5.Multiply(hueMatrix, colorMatrix);
            colorMatrixDirty = true;
            UpdateShader();
        }

        public void ApplyContrast(float value = 0)
        {
            ColorMatrix4x5 contrastMatrix = ColorMatrix4x5.Identity();
            ColorMatrix4x5.createContrastMatrix(value, contrastMatrix);
            colorMatrix = ColorMatrix4x5.Multiply(contrastMatrix, colorMatrix);
            colorMatrixDirty = true;
            UpdateShader();
        }

        public void ForceUpdate()
        {
            adjustmentsListDirty = true;
            UpdateShader();
        }

        protected override void UpdateShader()
        {
            if (adjustmentsListDirty)
            {
                // A rebuild always changes what must be sent to the material.
                colorMatrixDirty = true;
                this.colorMatrix.ToIdentity();
                int adjustmentCount = 0;

                foreach (ColorMatrixFilterAdjustment adjustment in adjustments)
                {
                    if (!adjustment.enabled)
                    {
                        continue;
                    }

                    bool logApply = true;

                    switch (adjustment.type)
                    {
                        case ColorMatrixAdjustmentType.HUE:
                            // Each entry's own matrix is regenerated from its current values
                            // before it is combined.
                            ColorMatrix4x5.createHueMatrix(adjustment.floatValue, adjustment.colorMatrix);
                            break;

                        case ColorMatrixAdjustmentType.SATURATION:
                            ColorMatrix4x5.createSaturationMatrix(adjustment.floatValue, adjustment.colorMatrix);
                            break;

                        case ColorMatrixAdjustmentType.CONTRAST:
                            ColorMatrix4x5.createContrastMatrix(adjustment.floatValue, adjustment.colorMatrix);
                            break;

                        case ColorMatrixAdjustmentType.BRIGHTNESS:
                            ColorMatrix4x5.createBrightnessMatrix(adjustment.floatValue, adjustment.colorMatrix);
                            break;

                        case ColorMatrixAdjustmentType.TINT:
                            ColorMatrix4x5.createTintMatrix(adjustment.colorValue, adjustment.colorMatrix);
                            break;

                        case ColorMatrixAdjustmentType.INVERT:
                            ColorMatrix4x5.createInvertMatrix(true, adjustment.colorMatrix);
                            break;

                        case ColorMatrixAdjustmentType.COLOR:
                            ColorMatrix4x5.createSolidColorMatrix(adjustment.colorValue, adjustment.colorMatrix);
                            break;

                        case ColorMatrixAdjustmentType.USER:
                            // USER entries keep the matrix already stored in them.
                            break;
                    }

                    // The first enabled adjustment is copied in. Each later one is multiplied on
                    // the left, so it acts on the output of the ones before it.
                    if (adjustmentCount == 0 || !logApply)
                    {
                        colorMatrix = ColorMatrix4x5.Copy(adjustment.colorMatrix, colorMatrix);
                    }
                    else
                    {
                        this.colorMatrix = ColorMatrix4x5.Multiply(adjustment.colorMatrix, this.colorMatrix);
                    }

                    adjustmentCount++;
                }

                adjustmentsListDirty = false;
            }

            if (colorMatrixDirty)
            {
                // Camera filters write to the blit material; all others write to the sprite or UI
                // material.
                SetShaderMatrix(colorMatrix, _isCameraFilter ? cameraMaterial : _customMaterial);
                colorMatrixDirty = false;
            }
        }

        private void SetShaderMatrix(ColorMatrix4x5 matrix, Material mat)
        {
            // Sends the same matrix three ways: as a 4x4 matrix, as four row vectors, and as four
            // offsets taken from indices 4, 9, 14 and 19.
            mat.SetMatrix("_ColorMatrix", ColorMatrix4x5.CropTo44(matrix));
            mat.SetVector("_MatR", ColorMatrix4x5.GetRowNoOffset(matrix, 0));
            mat.SetVector("_MatG", ColorMatrix4x5.GetRowNoOffset(matrix, 1));
            mat.SetVector("_MatB", ColorMatrix4x5.GetRowNoOffset(matrix, 2));
            mat.SetVector("_MatA", ColorMatrix4x5.GetRowNoOffset(matrix, 3));
            mat.SetFloat("_Offset_R", matrix[4]);
            mat.SetFloat("_Offset_G", matrix[9]);
            mat.SetFloat("_Offset_B", matrix[14]);
            mat.SetFloat("_Offset_A", matrix[19]);
        }

        public override void CopyEffect(AFilter from)
        {
            // Uses a fresh list so this filter shares no list with the source; from must be a
            // ColorMatrixFilter.
            this.adjustments = new List<ColorMatrixFilterAdjustment>();
            ColorMatrixPreset.CloneAdjustmentsList((from as ColorMatrixFilter).adjustments, this.adjustments);

            // Before Start there is no material yet, and Start's own ForceUpdate applies the
            // copied list.
            if (_started)
            {
                ForceUpdate();
            }
        }
    }
}
