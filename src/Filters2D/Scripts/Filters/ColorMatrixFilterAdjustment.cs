/*
 * Serializable settings record for one color-matrix adjustment: a type tag, color, bool and float
 * parameters, an enabled flag and a 4x5 matrix. The constructor starts the matrix at identity, and
 * Clone builds a new instance carrying every field across.
 */
using System;
using UnityEngine;

namespace DorviRo.Filters2D
{
    [Serializable]
    public class ColorMatrixFilterAdjustment
    {
        public ColorMatrixAdjustmentType type;
        public Color colorValue = Color.white;
        public bool boolValue;
        public float floatValue;
        public bool enabled = true;
        public ColorMatrix4x5 colorMatrix;

        public ColorMatrixFilterAdjustment()
        {
            // Identity leaves colors unchanged until the matrix is set.
            colorMatrix = ColorMatrix4x5.Identity();
        }

        public ColorMatrixFilterAdjustment Clone()
        {
            // The object initializer runs the constructor first, so its identity matrix is
            // replaced by this instance's matrix.
            return new ColorMatrixFilterAdjustment
            {
                type = this.type,
                boolValue = this.boolValue,
                floatValue = this.floatValue,
                enabled = this.enabled,
                colorValue = this.colorValue,
                colorMatrix = this.colorMatrix
            };
        }
    }
}
