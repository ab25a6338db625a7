/*
 * Tests the 2D colour filters by building sprites and cameras, stepping the host and reading back
 * the shader properties each filter writes. The helpers rebuild the expected colour maths: Apply
 * runs a 4x5 matrix on a colour by hand, and AssertGreyMatrix checks the form that a greyscale
 * chain collapses to. The preset, hue and contrast tests then check how later calls multiply into
 * or replace what the filter already shows. The last two tests cover the scanline effect's L key
 * toggle and the particle animator.
 */
using System.Collections.Generic;
using DorviRo.Filters2D;
using UnityEngine;
using Xunit;

// The colour matrix filter on sprites and cameras, its presets and matrices, the scanline toggle and the particle field animator.
public class FiltersTests : SceneTest
{
    /// <summary>
    /// The value defaults to 0 for types that ignore it, and enabled defaults to true, so only the
    /// skipped adjustments need to pass false.
    /// </summary>
    static ColorMatrixFilterAdjustment Adjust(ColorMatrixAdjustmentType type, float value = 0f, bool enabled = true)
    {
        return new ColorMatrixFilterAdjustment { type = type, floatValue = value, enabled = enabled };
    }

    // The colour a 4x5 matrix makes of c, as the shader does: each row times (r, g, b, a) plus its offset.
    static Color Apply(ColorMatrix4x5 m, Color c)
    {
        float[] v = new float[4];
        // Column 4 is the constant offset, so a matrix can shift a channel as well as mix them, as
        // brightness and invert do.
        for (int row = 0; row < 4; row++) v[row] = m[row, 0] * c.r + m[row, 1] * c.g + m[row, 2] * c.b + m[row, 3] * c.a + m[row, 4];
        return new Color(v[0], v[1], v[2], v[3]);
    }

    static void AssertColor(Color expected, Color actual)
    {
        // Compares each channel to three decimals, which allows for the float rounding in the luma
        // weights.
        Assert.Equal(expected.r, actual.r, 3); Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3); Assert.Equal(expected.a, actual.a, 3);
    }

    // The shader properties of a matrix that makes each of r, g, b the luma times s, plus o.
    static void AssertGreyMatrix(Material mat, float s, float o)
    {
        // The three luma weights sum to 1, so a grey row scaled by s maps a neutral grey g to s
        // times g.
        var grey = new Vector4(s * 0.3086f, s * 0.6094f, s * 0.0820f, 0f);
        var rows = new[] { grey, grey, grey, new Vector4(0f, 0f, 0f, 1f) };
        Matrix4x4 m = mat.GetMatrix("_ColorMatrix");
        Assert.Equal(rows, new[] { new Vector4(m.m00, m.m01, m.m02, m.m03), new Vector4(m.m10, m.m11, m.m12, m.m13),
            new Vector4(m.m20, m.m21, m.m22, m.m23), new Vector4(m.m30, m.m31, m.m32, m.m33) });
        // The same rows must appear twice: once as the packed _ColorMatrix and once as the four
        // per-row vectors.
        Assert.Equal(rows, new[] { mat.GetVector("_MatR"), mat.GetVector("_MatG"), mat.GetVector("_MatB"), mat.GetVector("_MatA") });
        // Only the colour rows carry the offset o, while alpha keeps a zero offset and passes
        // through unchanged.
        foreach (string c in new[] { "R", "G", "B" }) Assert.Equal(o, mat.GetFloat("_Offset_" + c), 4);
        Assert.Equal(0f, mat.GetFloat("_Offset_A"));
    }

    [Fact]
    public void ColorMatrixFilterPutsTheProductOfItsEnabledAdjustmentsIntoTheSpriteAndCameraMaterials()
    {
        // brighten by 0.2, invert, then grey (the disabled hue is skipped): c -> luma(1 - (c + 0.2))
        var adjustments = new List<ColorMatrixFilterAdjustment> {
            Adjust(ColorMatrixAdjustmentType.BRIGHTNESS, 0.2f), Adjust(ColorMatrixAdjustmentType.HUE, 0.5f, false),
            Adjust(ColorMatrixAdjustmentType.INVERT), Adjust(ColorMatrixAdjustmentType.SATURATION, -1f) };
        var sprite = Make("Ghost").AddComponent<SpriteRenderer>();
        Add<ColorMatrixFilter>(sprite.gameObject, ("adjustments", adjustments));
        var cam = Make("Camera");
        cam.AddComponent<Camera>();
        // The camera gets its own copy of the list, so the two filters don't share one list
        // object.
        var camFilter = Add<ColorMatrixFilter>(cam, ("adjustments", new List<ColorMatrixFilterAdjustment>(adjustments)));
        // Two steps give two blits, so the camera's material goes through a blit on each of those
        // frames.
        int blits = Graphics.blitCount;
        Host.Step(2);
        Assert.Equal("Filter2D/ColorMatrix", sprite.sharedMaterial.shader.name);
        // Worked through, c+0.2 inverts to 0.8-c. Grey then takes the luma of that, which is 0.8
        // minus luma(c), since the weights sum to 1: s is -1 and o is 0.8.
        AssertGreyMatrix(sprite.sharedMaterial, -1f, 0.8f);
        // The camera's material is read from a non-public field, so it is fetched by name.
        var camMaterial = (Material)Get(camFilter, "cameraMaterial");
        Assert.Equal("Filter2D/ColorMatrixCamera", camMaterial.shader.name);
        AssertGreyMatrix(camMaterial, -1f, 0.8f);
        Assert.Equal(blits + 2, Graphics.blitCount);
    }

    [Fact]
    public void SetPresetCopiesThePresetsAdjustmentsAndShowsThem()
    {
        var sprite = Make("Ghost").AddComponent<SpriteRenderer>();
        var filter = Add<ColorMatrixFilter>(sprite.gameObject, ("adjustments", new List<ColorMatrixFilterAdjustment> { Adjust(ColorMatrixAdjustmentType.INVERT) }));
        Host.Step();
        var preset = new ColorMatrixPreset();
        preset.Adjustments.Add(Adjust(ColorMatrixAdjustmentType.SATURATION, -1f));
        filter.SetPreset(preset);
        // With s 1 and o 0, the saturation -1 alone would leave an INVERT adjustment still visible
        // as s -1 and o 1.
        AssertGreyMatrix(sprite.sharedMaterial, 1f, 0f);   // the preset's alone: the invert is gone
        ColorMatrixFilterAdjustment copy = Assert.Single(filter.adjustments);
        // The filter holds a copy of the preset's adjustment, so later edits to the preset don't
        // reach it.
        Assert.NotSame(preset.Adjustments[0], copy);
        Assert.Equal((ColorMatrixAdjustmentType.SATURATION, -1f, true), (copy.type, copy.floatValue, copy.enabled));
    }

    [Fact]
    public void ApplyHueAndApplyContrastMultiplyIntoWhatTheFilterShows()
    {
        var sprite = Make("Ghost").AddComponent<SpriteRenderer>();
        var filter = Add<ColorMatrixFilter>(sprite.gameObject);
        Host.Step();
        filter.ApplyHue(1f);
        Vector4 red = sprite.sharedMaterial.GetVector("_MatR");
        // At 1, hue is a half turn. Red's weight becomes 0.3086-0.6914, which is about -0.383.
        Assert.Equal(0.3086f - 0.6914f, red.x, 4);   // a half turn: red's own weight goes negative
        filter.ApplyContrast(1f);
        // Contrast at 1 is 2c-0.5, applied after the hue already shown: the hue row doubles and
        // its zero offset becomes -0.5.
        Assert.Equal(2f * red.x, sprite.sharedMaterial.GetVector("_MatR").x);
        Assert.Equal(-0.5f, sprite.sharedMaterial.GetFloat("_Offset_R"), 4);
    }

    // A filter that makes its material in Setup and keeps AFilter's own Start.
    class TintFilter : AFilter
    {
        /// <summary>
        /// Calls base.Setup before making the material, then asks AFilter to put a "Tint" shader
        /// material on the sprite.
        /// </summary>
        protected override void Setup() { base.Setup(); SetupSpriteCustomMaterial(Shader.Find("Tint")); }
        protected override void UpdateShader() { }
        public override void CopyEffect(AFilter from) { }
    }

    [Fact]
    public void AFiltersOwnStartPutsTheMaterialOnTheSpriteOnce()
    {
        var sprite = Make("Ghost").AddComponent<SpriteRenderer>();
        Add<TintFilter>(sprite.gameObject);
        Host.Step();
        Assert.Equal("Tint", sprite.sharedMaterial.shader.name);
        sprite.gameObject.SetActive(false);
        // Deactivating the object takes the filter's material off the sprite, and reactivating it
        // puts the material back.
        Assert.NotEqual("Tint", sprite.sharedMaterial.shader.name);
        sprite.gameObject.SetActive(true);
        Assert.Equal("Tint", sprite.sharedMaterial.shader.name);
    }

    [Fact]
    public void ColorMatrixMatricesTransformAColourAsTheirNamesSay()
    {
        var m = ColorMatrix4x5.Identity();
        var c = new Color(0.2f, 0.4f, 0.6f, 1f);
        var grey = new Color(0.5f, 0.5f, 0.5f, 1f);
        // For c this is 0.06172 + 0.24376 + 0.0492, which comes to about 0.3547.
        float luma = 0.3086f * 0.2f + 0.6094f * 0.4f + 0.0820f * 0.6f;
        AssertColor(c, Apply(m, c));
        AssertColor(new Color(0.45f, 0.65f, 0.85f, 1f), Apply(ColorMatrix4x5.createBrightnessMatrix(0.25f, m), c));
        AssertColor(new Color(0.8f, 0.6f, 0.4f, 1f), Apply(ColorMatrix4x5.createInvertMatrix(true, m), c));
        AssertColor(c, Apply(ColorMatrix4x5.createInvertMatrix(false, m), c));
        // Contrast 1 maps each channel to 2x-0.5. So 0.2 becomes -0.1, which is not clamped, and
        // 0.6 becomes 0.7.
        AssertColor(new Color(-0.1f, 0.3f, 0.7f, 1f), Apply(ColorMatrix4x5.createContrastMatrix(1f, m), c));
        AssertColor(new Color(luma, luma, luma, 1f), Apply(ColorMatrix4x5.createSaturationMatrix(-1f, m), c));
        AssertColor(new Color(luma, luma, luma, 1f), Apply(ColorMatrix4x5.createGreyscaleMatrix(true, m), c));
        // Greyscale leaves alpha as it was, here 0.5.
        AssertColor(new Color(luma, luma, luma, 0.5f), Apply(ColorMatrix4x5.createGreyscaleMatrix(true, m), new Color(c.r, c.g, c.b, 0.5f)));
        AssertColor(c, Apply(ColorMatrix4x5.createGreyscaleMatrix(false, m), c));
        // Tint keeps the luma only in the tint's channels: red tint gives (luma, 0, 0).
        AssertColor(new Color(luma, 0f, 0f, 1f), Apply(ColorMatrix4x5.createTintMatrix(Color.red, m), c));
        AssertColor(Color.red, Apply(ColorMatrix4x5.createSolidColorMatrix(Color.red, m), c));
        AssertColor(c, Apply(ColorMatrix4x5.createHueMatrix(0f, m), c));
        // A neutral grey has no hue, so even a half turn leaves it the same.
        AssertColor(grey, Apply(ColorMatrix4x5.createHueMatrix(1f, m), grey));
        // m is read again after being passed to the create calls. The test expects it to hold the
        // half-turn hue that the last call was given.
        Color turned = Apply(m, Color.red);
        Assert.True(turned.r < turned.g && turned.r < turned.b, "red turns toward cyan, not " + turned);
        // brighten then invert: left after right
        var product = ColorMatrix4x5.Multiply(ColorMatrix4x5.createInvertMatrix(true, ColorMatrix4x5.Identity()),
            ColorMatrix4x5.createBrightnessMatrix(0.25f, ColorMatrix4x5.Identity()));
        // Brighten first, then invert: 0.2 goes to 0.45 and then to 0.55.
        AssertColor(new Color(0.55f, 0.35f, 0.15f, 1f), Apply(product, c));
    }

    [Fact]
    public void ScanlineToggleFollowsTheGameMastersLToggle()
    {
        var tv = Make("Camera");
        tv.AddComponent<Camera>();
        var effect = tv.AddComponent<OLDTVTube>();
        var toggle = Add<ScanlineToggle>(tv);
        Host.Step(2);
        // With no GameMaster in the scene the toggle changes nothing, so the effect stays as the
        // component was added.
        Assert.True(toggle.isEffectOn());   // no GameMaster yet: left as it is
        GameObject master = Level.Make("GameMaster", 0f, 0f, null, "GameMaster");
        master.AddComponent<GameMaster>();
        master.SetActive(true);
        Host.Step(2);
        // Once a GameMaster is present, the effect is turned off before any key is pressed.
        Assert.False(effect.enabled);
        foreach (bool on in new[] { true, false })
        {
            // The key is held for one step and released on the next, so each loop is one press and
            // one flip: on, then off.
            Input.SetKey(KeyCode.L, true);
            Host.Step();
            Input.SetKey(KeyCode.L, false);
            Host.Step();
            Assert.Equal(on, effect.enabled);
        }
    }

    [Fact]
    public void AnimatePAParticlesPushesItsChangedValuesIntoTheField()
    {
        var rain = Make("Rain");
        var field = rain.AddComponent<PAParticleField>();
        field.particleCount = 10; field.force = new Vector3(1f, 2f, 3f); field.spinSpeed = 5f;
        var anim = Add<AnimatePAParticles>(rain);
        Host.Step();
        // The first step reads the field's values into the animator, so it doesn't overwrite them
        // with its own defaults.
        Assert.Equal(10, field.particleCount);   // it starts from the field's own values
        Host.Set(anim, "m_Particle_Count", 56.6f);
        Host.Set(anim, "m_X_Force", -2.5f);
        Host.Step();
        // A count of 56.6 rounds to 57.
        Assert.Equal(57, field.particleCount);
        // Only the x force is replaced. The field's y and z, and its spin, keep their values until
        // their own settings change.
        Assert.Equal(new Vector3(-2.5f, 2f, 3f), field.force);
        Assert.Equal(5f, field.spinSpeed);
        Host.Set(anim, "m_Spin", 250f);
        Host.Step();
        Assert.Equal(250f, field.spinSpeed);
    }
}
