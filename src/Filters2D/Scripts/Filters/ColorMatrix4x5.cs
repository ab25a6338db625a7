/*
 * Serializable 4x5 colour matrix stored row-major in a flat array of 20 floats. The rows produce
 * R, G, B and A; the first four columns weight the input channels, and column 4 is a constant
 * offset. The create methods overwrite a caller-supplied matrix in place with one adjustment and
 * return it, and Multiply chains adjustments. CropTo44, GetRowNoOffset and direct indexing split a
 * result into the 4x4 part and the offsets that a filter sends to a shader. The matrix acts as the
 * top four rows of a 5x5 affine matrix whose implied last row is (0, 0, 0, 0, 1).
 */
using System;
using System.Text;
using UnityEngine;

namespace DorviRo.Filters2D
{
    [Serializable]
    public class ColorMatrix4x5
    {
        /// <summary>
        /// Per-channel luminance weights. They sum to 1.0, so a row made of them maps any grey (v,
        /// v, v) to v.
        /// </summary>
        private const float LUMA_R = 0.3086f; //0.3086, 0.6094, 0.0820
        private const float LUMA_G = 0.6094f;
        private const float LUMA_B = 0.0820f;

        /// <summary>
        /// Flat row-major storage: element (row, column) is at row * 5 + column, so the offsets are
        /// at 4, 9, 14 and 19.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private float[] matArray;

        /// <summary>
        /// Create a new identity matrix
        /// </summary>
        public ColorMatrix4x5()
        {
            matArray = new float[20];
            ToIdentity();
        }

        /// <summary>
        /// An array used to store the matrix. Can be useful to create custom matrices or edit them.
        /// </summary>
        public float[] MatArray
        {
            // Returns the live array, not a copy, so writes through it change this matrix.
            get { return matArray; }
        }

        /// <summary>
        /// Array length for fast access.
        /// </summary>
        public int Length
        {
            get { return matArray.Length; }
        }

        /// <summary>
        /// Index accessor to the matrix. Make sure you use the index corresponding to your wanted position.
        /// </summary>
        public float this[int index]
        {
            get
            {
                if (index > matArray.Length)
                {
                    throw new IndexOutOfRangeException("The matrix only has " + matArray.Length + " elements.");
                }
                else
                {
                    return matArray[index];
                }
            }
            set
            {
                if (index > matArray.Length)
                {
                    throw new IndexOutOfRangeException("The matrix only has " + matArray.Length + " elements.");
                }
                else
                {
                    matArray[index] = value;
                }
            }
        }

        /// <summary>
        /// Index in two dimensional pattern so you can target line or column easily. Make sure you use the index corresponding to your wanted position.
        /// </summary>
        public float this[int line, int column]
        {
            get
            {
                // Uses the same row-major mapping as the flat index: (2, 1) reads element 11.
                if (line * 5 + column > matArray.Length)
                {
                    throw new IndexOutOfRangeException("The matrix only has " + matArray.Length + " elements.");
                }
                else
                {
                    return matArray[line * 5 + column];
                }
            }
            set
            {
                if (line * 5 + column > matArray.Length)
                {
                    throw new IndexOutOfRangeException("The matrix only has " + matArray.Length + " elements.");
                }
                else
                {
                    matArray[line * 5 + column] = value;
                }
            }
        }

        /// <summary>
        /// Creates and returns an identity matrix.
        /// </summary>
        /// <returns></returns>
        public static ColorMatrix4x5 Identity()
        {
            return new ColorMatrix4x5();
        }

        /// <summary>
        /// Reset the matrix to identity state
        /// </summary>
        public ColorMatrix4x5 ToIdentity()
        {
            // A deserialized matrix can come back with an empty array, so it is reallocated to 20
            // elements before the reset.
            if (matArray.Length == 0)
            {
                matArray = new float[20];
            }

            for (int i = 0; i < matArray.Length; i++)
            {
                // The indices divisible by 6 are 0, 6, 12 and 18, the diagonal of the 4x4 part.
                // Every other entry, including all offsets, becomes 0.
                matArray[i] = (i % 6 == 0) ? 1 : 0;
            }

            return this;
        }

        /// <summary>
        /// Allows to copy the content of one matrix to another.
        /// </summary>
        /// <param name="from">Matrix we want to copy from.</param>
        /// <param name="to">Matrix we want to copy to.</param>
        /// <returns>The target matrix instance, to allow chained usages.</returns>
        public static ColorMatrix4x5 Copy(ColorMatrix4x5 from, ColorMatrix4x5 to)
        {
            // Copies every element; the target array must be at least as long as the source.
            from.matArray.CopyTo(to.matArray, 0);
            return to;
        }

        /// <summary>
        /// Multiply two ColorMatrix4x5 together.
        /// </summary>
        /// <param name="left">Input matrix applied first</param>
        /// <param name="right">Input matrix applied second</param>
        /// <param name="result">Result of the matrix multiplication</param>
        /// <returns>Matrix product as a new matrix</returns>
        public static ColorMatrix4x5 Multiply(ColorMatrix4x5 left, ColorMatrix4x5 right, ColorMatrix4x5 result = null)
        {
            // Without a result matrix a new one is allocated. A supplied result must not be left
            // or right, because its elements are overwritten while later ones are still being
            // read.
            if (result == null)
            {
                result = ColorMatrix4x5.Identity();
            }

            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 5; column++)
                {
                    // Multiplies a row of left by a column of right over the four channel terms.
                    // For the offset column, the implied fifth row of right adds left's own
                    // offset. The product therefore maps a colour c to left(right(c)), so right
                    // acts first. For example, with left adding brightness 0.1 and right applying
                    // contrast factor 2, red becomes 2r - 0.5 + 0.1.
                    result[5 * row + column] =
                        (
                        left[5 * row] * right[0 + column]
                        +
                        left[5 * row + 1] * right[5 * 1 + column]
                        +
                        left[5 * row + 2] * right[5 * 2 + column]
                        +
                        left[5 * row + 3] * right[5 * 3 + column]
                        +
                        (
                        column == 4
                            ?
                            left[5 * row + 4]
                            : 0
                        )
                    );
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a 4x4 Matrix from a 4x5 matrix.
        /// </summary>
        /// <param name="m">The 4x5 matrix to crop</param>
        /// <returns>A 4x4 Matrix 4x4 without the offset, for Unity shader use</returns>
        public static Matrix4x4 CropTo44(ColorMatrix4x5 m)
        {
            // Starts from identity so every entry is set, then copies the first four columns of
            // each row. The offsets are left out and must be sent separately.
            Matrix4x4 matTemp = Matrix4x4.identity;
            matTemp.m00 = m.matArray[0];
            matTemp.m01 = m.matArray[1];
            matTemp.m02 = m.matArray[2];
            matTemp.m03 = m.matArray[3];
            matTemp.m10 = m.matArray[5];
            matTemp.m11 = m.matArray[6];
            matTemp.m12 = m.matArray[7];
            matTemp.m13 = m.matArray[8];
            matTemp.m20 = m.matArray[10];
            matTemp.m21 = m.matArray[11];
            matTemp.m22 = m.matArray[12];
            matTemp.m23 = m.matArray[13];
            matTemp.m30 = m.matArray[15];
            matTemp.m31 = m.matArray[16];
            matTemp.m32 = m.matArray[17];
            matTemp.m33 = m.matArray[18];

            return matTemp;
        }

        /// <summary>
        /// Creates a 4x5 matrix from a 4x4 matrix and an offset
        /// </summary>
        /// <param name="m"></param>
        /// <param name="m04"></param>
        /// <param name="m14"></param>
        /// <param name="m24"></param>
        /// <param name="m34"></param>
        /// <returns></returns>
        public static ColorMatrix4x5 From44(Matrix4x4 m, float m04, float m14, float m24, float m34)
        {
            // Inverse of CropTo44: the 4x4 entries fill columns 0 to 3 and the four floats fill
            // the offset column.
            ColorMatrix4x5 matTemp = ColorMatrix4x5.Identity();
            matTemp.matArray[0] = m.m00;
            matTemp.matArray[1] = m.m01;
            matTemp.matArray[2] = m.m02;
            matTemp.matArray[3] = m.m03;
            matTemp.matArray[4] = m04;
            matTemp.matArray[5] = m.m10;
            matTemp.matArray[6] = m.m11;
            matTemp.matArray[7] = m.m12;
            matTemp.matArray[8] = m.m13;
            matTemp.matArray[9] = m14;
            matTemp.matArray[10] = m.m20;
            matTemp.matArray[11] = m.m21;
            matTemp.matArray[12] = m.m22;
            matTemp.matArray[13] = m.m23;
            matTemp.matArray[14] = m24;
            matTemp.matArray[15] = m.m30;
            matTemp.matArray[16] = m.m31;
            matTemp.matArray[17] = m.m32;
            matTemp.matArray[18] = m.m33;
            matTemp.matArray[19] = m34;

            return matTemp;
        }

        public static Vector4 GetRowNoOffset(ColorMatrix4x5 m, int rowIndex = 0)
        {
            // Returns the four channel weights of one row, skipping its offset. A rowIndex of 0 to
            // 3 selects R, G, B or A.
            return new Vector4(
                m[rowIndex, 0],
                m[rowIndex, 1],
                m[rowIndex, 2],
                m[rowIndex, 3]
            );
        }

        public static ColorMatrix4x5 fromVec4(Vector4 v0, Vector4 v1, Vector4 v2, Vector4 v3, float m04, float m14, float m24, float m34)
        {
            // Same layout as From44, with each vector supplying one row.
            ColorMatrix4x5 matTemp = ColorMatrix4x5.Identity();
            matTemp.matArray[0] = v0.x;
            matTemp.matArray[1] = v0.y;
            matTemp.matArray[2] = v0.z;
            matTemp.matArray[3] = v0.w;
            matTemp.matArray[4] = m04;
            matTemp.matArray[5] = v1.x;
            matTemp.matArray[6] = v1.y;
            matTemp.matArray[7] = v1.z;
            matTemp.matArray[8] = v1.w;
            matTemp.matArray[9] = m14;
            matTemp.matArray[10] = v2.x;
            matTemp.matArray[11] = v2.y;
            matTemp.matArray[12] = v2.z;
            matTemp.matArray[13] = v2.w;
            matTemp.matArray[14] = m24;
            matTemp.matArray[15] = v3.x;
            matTemp.matArray[16] = v3.y;
            matTemp.matArray[17] = v3.z;
            matTemp.matArray[18] = v3.w;
            matTemp.matArray[19] = m34;

            return matTemp;
        }

        public static ColorMatrix4x5 createHueMatrix(float hue, ColorMatrix4x5 matrix)
        {
            // Scales the input by pi, so a hue of 1 rotates by half a turn and 0 by none. The
            // assignment also overwrites the parameter.
            float angleRad = hue = hue * Mathf.PI;

            float cosAngle = Mathf.Cos(angleRad);
            float sinAngle = Mathf.Sin(angleRad);

            matrix.ToIdentity();
            // Each RGB entry is the luma weight plus cosine and sine terms. At hue 0 the cosine is
            // 1 and the sine 0, so entry 0 becomes LUMA_R + (1 - LUMA_R) = 1 and the off-diagonal
            // entries become 0, giving identity. The alpha row and offsets are reset below.
            matrix.matArray[0] = ColorMatrix4x5.LUMA_R + cosAngle * (1 - ColorMatrix4x5.LUMA_R) + sinAngle * (-ColorMatrix4x5.LUMA_R);
            matrix.matArray[1] = ColorMatrix4x5.LUMA_G + cosAngle * (-ColorMatrix4x5.LUMA_G) + sinAngle * (-ColorMatrix4x5.LUMA_G);
            matrix.matArray[2] = ColorMatrix4x5.LUMA_B + cosAngle * (-ColorMatrix4x5.LUMA_B) + sinAngle * (1 - ColorMatrix4x5.LUMA_B);
            matrix.matArray[3] = 0;
            matrix.matArray[5] = ColorMatrix4x5.LUMA_R + cosAngle * (-ColorMatrix4x5.LUMA_R) + sinAngle * (0.143f);
            matrix.matArray[6] = ColorMatrix4x5.LUMA_G + cosAngle * (1 - ColorMatrix4x5.LUMA_G) + sinAngle * (0.140f);
            matrix.matArray[7] = ColorMatrix4x5.LUMA_B + cosAngle * (-ColorMatrix4x5.LUMA_B) + sinAngle * (-0.283f);
            matrix.matArray[8] = 0;
            matrix.matArray[10] = ColorMatrix4x5.LUMA_R + cosAngle * (-ColorMatrix4x5.LUMA_R) + sinAngle * (-(1 - ColorMatrix4x5.LUMA_R));
            matrix.matArray[11] = ColorMatrix4x5.LUMA_G + cosAngle * (-ColorMatrix4x5.LUMA_G) + sinAngle * (ColorMatrix4x5.LUMA_G);
            matrix.matArray[12] = ColorMatrix4x5.LUMA_B + cosAngle * (1 - ColorMatrix4x5.LUMA_B) + sinAngle * (ColorMatrix4x5.LUMA_B);
            matrix.matArray[13] = 0;
            matrix.matArray[15] = 0;
            matrix.matArray[16] = 0;
            matrix.matArray[17] = 0;
            matrix.matArray[18] = 1;
            matrix.matArray[4] = 0;
            matrix.matArray[9] = 0;
            matrix.matArray[14] = 0;
            matrix.matArray[19] = 0;

            return matrix;
        }

        public static ColorMatrix4x5 createSaturationMatrix(float saturation, ColorMatrix4x5 matrix)
        {
            // Shifts the input so that 0 leaves colours unchanged. With s = saturation + 1, each
            // RGB row is s times its identity row plus (1 - s) times the luma weights.
            float saturationFactor = saturation + 1;
            float desaturationFactor = 1 - saturationFactor;

            float redDesat = desaturationFactor * ColorMatrix4x5.LUMA_R;
            float greenDesat = desaturationFactor * ColorMatrix4x5.LUMA_G;
            float blueDesat = desaturationFactor * ColorMatrix4x5.LUMA_B;

            matrix.ToIdentity();
            // At saturation -1, s is 0 and every row equals the luma weights, giving grey. At 1, s
            // is 2 and each colour moves away from its grey by the same distance again.
            matrix.matArray[0] = redDesat + saturationFactor;
            matrix.matArray[1] = greenDesat;
            matrix.matArray[2] = blueDesat;
            matrix.matArray[3] = 0;
            matrix.matArray[5] = redDesat;
            matrix.matArray[6] = greenDesat + saturationFactor;
            matrix.matArray[7] = blueDesat;
            matrix.matArray[8] = 0;
            matrix.matArray[10] = redDesat;
            matrix.matArray[11] = greenDesat;
            matrix.matArray[12] = blueDesat + saturationFactor;
            matrix.matArray[13] = 0;
            matrix.matArray[15] = 0;
            matrix.matArray[16] = 0;
            matrix.matArray[17] = 0;
            matrix.matArray[18] = 1;
            matrix.matArray[4] = 0;
            matrix.matArray[9] = 0;
            matrix.matArray[14] = 0;
            matrix.matArray[19] = 0;

            return matrix;
        }

        public static ColorMatrix4x5 createBrightnessMatrix(float brightness, ColorMatrix4x5 matrix)
        {
            // Adds brightness to the R, G and B offsets only; the channel weights stay identity
            // and alpha is untouched. A value of 0.2 turns red 0.5 into 0.7.
            float b = brightness * 1.0f;

            matrix.ToIdentity();
            matrix.matArray[0] = 1;
            matrix.matArray[1] = 0;
            matrix.matArray[2] = 0;
            matrix.matArray[3] = 0;
            matrix.matArray[5] = 0;
            matrix.matArray[6] = 1;
            matrix.matArray[7] = 0;
            matrix.matArray[8] = 0;
            matrix.matArray[10] = 0;
            matrix.matArray[11] = 0;
            matrix.matArray[12] = 1;
            matrix.matArray[13] = 0;
            matrix.matArray[15] = 0;
            matrix.matArray[16] = 0;
            matrix.matArray[17] = 0;
            matrix.matArray[18] = 1;
            matrix.matArray[4] = b;
            matrix.matArray[9] = b;
            matrix.matArray[14] = b;
            matrix.matArray[19] = 0;

            return matrix;
        }

        public static ColorMatrix4x5 createContrastMatrix(float contrast, ColorMatrix4x5 matrix)
        {
            // Scales around mid grey. With factor c = contrast + 1, the offset 0.5 * (1 - c) keeps
            // 0.5 fixed. Contrast 1 gives c = 2 and offset -0.5, so 0.75 becomes 1.0 and 0.25
            // becomes 0.
            float contrastFactor = contrast + 1;
            float translation = 0.5f * (1f - contrastFactor);

            matrix.ToIdentity();
            matrix.matArray[0] = contrastFactor;
            matrix.matArray[1] = 0;
            matrix.matArray[2] = 0;
            matrix.matArray[3] = 0;
            matrix.matArray[5] = 0;
            matrix.matArray[6] = contrastFactor;
            matrix.matArray[7] = 0;
            matrix.matArray[8] = 0;
            matrix.matArray[10] = 0;
            matrix.matArray[11] = 0;
            matrix.matArray[12] = contrastFactor;
            matrix.matArray[13] = 0;
            matrix.matArray[15] = 0;
            matrix.matArray[16] = 0;
            matrix.matArray[17] = 0;
            matrix.matArray[18] = 1;
            matrix.matArray[4] = translation;
            matrix.matArray[9] = translation;
            matrix.matArray[14] = translation;
            matrix.matArray[19] = 0;

            return matrix;
        }

        public static ColorMatrix4x5 createTintMatrix(Color tint, ColorMatrix4x5 matrix)
        {
            float r = tint.r;
            float g = tint.g;
            float b = tint.b;
            // Alpha blends between identity and a tinted luminance. Each RGB row is (1 - a) times
            // its identity row plus a times that tint channel times the luma weights. With a = 0
            // the result is identity; tint (1, 0, 0, 1) makes red equal the input's luminance and
            // sets green and blue to 0.
            float invert = 1 - tint.a;
            float strength = tint.a * r;
            float strength2 = tint.a * g;
            float strength3 = tint.a * b;

            matrix.ToIdentity();
            matrix.matArray[0] = invert + strength * ColorMatrix4x5.LUMA_R;
            matrix.matArray[1] = strength * ColorMatrix4x5.LUMA_G;
            matrix.matArray[2] = strength * ColorMatrix4x5.LUMA_B;
            matrix.matArray[3] = 0;
            matrix.matArray[5] = strength2 * ColorMatrix4x5.LUMA_R;
            matrix.matArray[6] = invert + strength2 * ColorMatrix4x5.LUMA_G;
            matrix.matArray[7] = strength2 * ColorMatrix4x5.LUMA_B;
            matrix.matArray[8] = 0;
            matrix.matArray[10] = strength3 * ColorMatrix4x5.LUMA_R;
            matrix.matArray[11] = strength3 * ColorMatrix4x5.LUMA_G;
            matrix.matArray[12] = invert + strength3 * ColorMatrix4x5.LUMA_B;
            matrix.matArray[13] = 0;
            matrix.matArray[15] = 0;
            matrix.matArray[16] = 0;
            matrix.matArray[17] = 0;
            matrix.matArray[18] = 1;
            matrix.matArray[4] = 0;
            matrix.matArray[9] = 0;
            matrix.matArray[14] = 0;
            matrix.matArray[19] = 0;

            return matrix;
        }

        public static ColorMatrix4x5 createSolidColorMatrix(Color color, ColorMatrix4x5 matrix)
        {
            // Clears all channel weights so the input RGB is ignored. The offsets supply the
            // colour's RGB, and alpha becomes the input alpha scaled by the colour's alpha.
            matrix.ToIdentity();
            matrix.matArray[0] = 0;
            matrix.matArray[1] = 0;
            matrix.matArray[2] = 0;
            matrix.matArray[3] = 0;
            matrix.matArray[5] = 0;
            matrix.matArray[6] = 0;
            matrix.matArray[7] = 0;
            matrix.matArray[8] = 0;
            matrix.matArray[10] = 0;
            matrix.matArray[11] = 0;
            matrix.matArray[12] = 0;
            matrix.matArray[13] = 0;
            matrix.matArray[15] = 0;
            matrix.matArray[16] = 0;
            matrix.matArray[17] = 0;
            matrix.matArray[18] = color.a;
            matrix.matArray[4] = color.r;
            matrix.matArray[9] = color.g;
            matrix.matArray[14] = color.b;
            matrix.matArray[19] = 0;

            return matrix;
        }

        public static ColorMatrix4x5 createGreyscaleMatrix(bool active, ColorMatrix4x5 matrix)
        {
            // With active false the matrix stays identity. Otherwise each RGB row is the luma
            // weights, so all three channels carry the same luminance.
            matrix.ToIdentity();

            if (active)
            {
                matrix.matArray[0] = ColorMatrix4x5.LUMA_R;
                matrix.matArray[1] = ColorMatrix4x5.LUMA_G;
                matrix.matArray[2] = ColorMatrix4x5.LUMA_B;
                matrix.matArray[3] = 0;
                matrix.matArray[5] = ColorMatrix4x5.LUMA_R;
                matrix.matArray[6] = ColorMatrix4x5.LUMA_G;
                matrix.matArray[7] = ColorMatrix4x5.LUMA_B;
                matrix.matArray[8] = 0;
                matrix.matArray[10] = ColorMatrix4x5.LUMA_R;
                matrix.matArray[11] = ColorMatrix4x5.LUMA_G;
                matrix.matArray[12] = ColorMatrix4x5.LUMA_B;
                matrix.matArray[13] = 0;
                matrix.matArray[15] = 0;
                matrix.matArray[16] = 0;
                matrix.matArray[17] = 0;
                matrix.matArray[18] = 1;
                matrix.matArray[4] = 0;
                matrix.matArray[9] = 0;
                matrix.matArray[14] = 0;
                matrix.matArray[19] = 0;
            }

            return matrix;
        }

        public static ColorMatrix4x5 createInvertMatrix(bool invert, ColorMatrix4x5 matrix)
        {
            // Inverting negates the RGB diagonal and sets those offsets to 1, so each channel
            // becomes 1 - x (0.25 becomes 0.75). Alpha keeps its identity row, and with invert
            // false the result is identity.
            matrix.ToIdentity();

            if (invert)
            {
                matrix.matArray[0] *= -1;
                matrix.matArray[6] *= -1;
                matrix.matArray[12] *= -1;
                matrix.matArray[4] = 1;
                matrix.matArray[9] = 1;
                matrix.matArray[14] = 1;
                matrix.matArray[19] = 0;
            }

            return matrix;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < matArray.Length; i++)
            {
                // Separates values with commas and breaks the line after every fifth value, giving
                // one row per line.
                builder.Append(matArray[i] + ((i + 1) % 5 == 0 ? ",\n" : ","));
            }
            return "[" + builder.ToString() + "]";
        }
    }
}
