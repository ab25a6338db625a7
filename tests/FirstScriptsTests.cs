/*
 * Drives single components through a scene host frame by frame and checks what each one leaves
 * behind: snapped or clamped positions, sprite alpha and sort order, shader values on materials, a
 * written file, and flags that clear when read. Each test builds objects with Make and Box and
 * attaches the component with Add, passing its serialized fields as name-value pairs. It then
 * alternates Host.Step with assertions, so every expectation is the state after a whole frame.
 * Fields without an accessor are written with Host.Set and read back with Get.
 */
using System.IO;
using System.Linq;
using DorviRo.Filters2D;
using UnityEngine;
using Xunit;

public class FirstScriptsTests : SceneTest
{
    [Fact]
    public void DecimalPositionClampSnapsAMovedObjectToItsGrid()
    {
        var go = Make("Prop", 0f, 0f);
        Add<DecimalPositionClamp>(go, ("m_Decimal_Places", 1));
        Host.Step();
        // With one decimal place each axis is rounded on its own: 1.234 becomes 1.2, -2.26 becomes
        // -2.3 and 0.04 becomes 0.
        go.transform.position = new Vector3(1.234f, -2.26f, 0.04f);
        Host.Step();
        Assert.Equal(1.2f, go.transform.position.x, 4);
        Assert.Equal(-2.3f, go.transform.position.y, 4);
        Assert.Equal(0f, go.transform.position.z, 4);
    }

    [Fact]
    public void DistanceFadeSetsAlphaFromTheDistanceToItsTrackedObject()
    {
        var player = Make("Player", 0f, 0f);
        var sign = Make("Sign", 5f, 0f);
        var sprite = sign.AddComponent<SpriteRenderer>();
        Add<DistanceFade>(sign, ("m_ObjToTrack", player.transform), ("m_MinDist", 0f), ("m_MaxDist", 10f));
        // With the range 0 to 10, a distance of 5 gives alpha 0.5. At 20, past the maximum, alpha
        // is 0, and at 0 it is 1, so alpha falls linearly from near to far and is clamped at both
        // ends.
        Host.Step();
        Assert.Equal(0.5f, sprite.color.a, 3);
        player.transform.position = new Vector3(20f, 0f, 0f);
        Host.Step();
        Assert.Equal(0f, sprite.color.a, 3);
        player.transform.position = new Vector3(5f, 0f, 0f);
        Host.Step();
        Assert.Equal(1f, sprite.color.a, 3);
    }

    [Fact]
    public void InheritTransparencyCopiesTheScaledAlpha()
    {
        var parent = Make("Body").AddComponent<SpriteRenderer>();
        parent.color = new Color(1f, 1f, 1f, 0.8f);
        var shadow = Make("Shadow");
        var sprite = shadow.AddComponent<SpriteRenderer>();
        // The relative transparency is a percentage: 50 of the parent's 0.8 alpha gives 0.4, and a
        // parent at 0 gives 0.
        Add<InheritTransparency>(shadow, ("m_InheritFromSprite", parent), ("m_RelativeTransparency", 50f));
        Host.Step();
        Assert.Equal(0.4f, sprite.color.a, 3);
        parent.color = new Color(1f, 1f, 1f, 0f);
        Host.Step();
        Assert.Equal(0f, sprite.color.a, 3);
    }

    [Fact]
    public void RandomSpriteOrderingKeepsTheOrderWithinItsRange()
    {
        var leaves = Enumerable.Range(0, 20).Select(i =>
        {
            var go = Make("Leaf" + i);
            // Every leaf starts at order 10 and may be raised by up to 3, so each order must land
            // in 10 to 13.
            go.AddComponent<SpriteRenderer>().sortingOrder = 10;
            Add<RandomSpriteOrdering>(go, ("m_SpriteRandomizeOrderAmount", 3));
            return go;
        }).ToList();
        Host.Step();
        // Toggling one leaf runs its disable and enable again; its new order must still be in
        // range.
        leaves[0].SetActive(false);
        leaves[0].SetActive(true);
        var orders = leaves.Select(l => l.GetComponent<SpriteRenderer>().sortingOrder).ToList();
        Assert.All(orders, o => Assert.InRange(o, 10, 13));
        // More than one distinct order among twenty leaves shows the orders were actually
        // randomized.
        Assert.True(orders.Distinct().Count() > 1);
    }

    [Fact]
    public void MapCamFollowFollowsItsObjectAndClamps()
    {
        var cursor = Make("Cursor", 3f, 4f);
        var cam = Make("MapCam");
        Add<MapCamFollow>(cam, ("objToFollow", cursor), ("minX", -5f), ("minY", -5f), ("maxX", 10f), ("maxY", 10f));
        Host.Step();
        // The camera takes the followed object's x and y and keeps z at -10. The jump to (50, -50)
        // is then clamped to maxX 10 and minY -5.
        Assert.Equal(new Vector3(3f, 4f, -10f), cam.transform.position);
        cursor.transform.position = new Vector3(50f, -50f, 0f);
        Host.Step();
        Assert.Equal(new Vector3(10f, -5f, -10f), cam.transform.position);
    }

    [Fact]
    public void BridgePushableSinksWhileABridgePushTriggerOverlapsItAndRisesAfter()
    {
        var bridge = Make("Bridge", 0f, 0f);
        Box(bridge, 2f, 0.5f);
        Add<BridgePushable>(bridge, ("m_Max_Sink_Y", 0.2f), ("m_Sink_Speed", 0.05f), ("m_Raise_Speed", 0.05f));
        var feet = Make("Feet", 0f, 3f);
        feet.tag = "BridgePush";
        Box(feet, 0.5f, 0.5f, trigger: true);
        // Unity reports 2D trigger contacts only when a Rigidbody2D is involved; a kinematic one
        // on the feet still lets the test move them by setting the transform.
        feet.AddComponent<Rigidbody2D>().isKinematic = true;
        // At y 3 the feet are clear of the bridge, which must not move.
        Host.Step(10);
        Assert.Equal(0f, bridge.transform.position.y, 4);
        feet.transform.position = new Vector3(0f, 0.3f, 0f);
        // Sinking 0.05 per step reaches the 0.2 limit in four of the ten steps, so the bridge
        // rests at -0.2. Raising at the same speed brings it back to 0.
        Host.Step(10);
        Assert.Equal(-0.2f, bridge.transform.position.y, 4);
        feet.transform.position = new Vector3(0f, 3f, 0f);
        Host.Step(10);
        Assert.Equal(0f, bridge.transform.position.y, 4);
    }

    [Fact]
    public void DieOnNoEmitDeactivatesItsObjectOnceItsParticlesEnd()
    {
        var puff = Make("Puff");
        puff.AddComponent<ParticleSystem>().duration = 0.5f;
        Add<DieOnNoEmit>(puff);
        // A half-second particle duration is 30 frames, so the object is still active after 20
        // frames and deactivated by 35.
        Host.Step(20);
        Assert.True(puff.activeSelf);
        Host.Step(15);
        Assert.False(puff.activeSelf);
        // Once reactivated, the object must stay active for the next five frames rather than being
        // switched off again at once.
        puff.SetActive(true);
        Host.Step(5);
        Assert.True(puff.activeSelf);
    }

    [Fact]
    public void AnimationFinishedBoolSetPassesItsFlagToTheAnimator()
    {
        var go = Make("Door");
        var anim = go.AddComponent<Animator>();
        var flag = Add<AnimationFinishedBoolSet>(go);
        Host.Step();
        Assert.False(anim.GetBool("AnimFinished"));
        // The next step must copy this field into the animator's AnimFinished bool.
        Host.Set(flag, "m_AnimFinished", true);
        Host.Step();
        Assert.True(anim.GetBool("AnimFinished"));
        Assert.True(flag.isFinished());
    }

    [Fact]
    public void HiResScreenShotsWritesAPngNamedByScreenShotNameWhenItsKeyIsPressed()
    {
        // A fresh folder for each run keeps files from other runs out of the count.
        string folder = Path.Combine(Path.GetTempPath(), "shots-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var camObj = Make("Camera");
        camObj.AddComponent<Camera>();
        var shots = Add<HiResScreenShots>(camObj, ("canTakePics", true), ("storPicsTo", folder), ("key", "p"), ("resWidth", 64), ("resHeight", 32));
        Host.Step();
        Assert.Empty(Directory.GetFiles(folder));
        Input.SetKey("p", true);
        // Three steps with the key held must still write exactly one file, named from the 64 by 32
        // size and ending in _00.
        Host.Step(3);
        string[] files = Directory.GetFiles(folder);
        Assert.Single(files);
        Assert.Matches(@"screen_64x32_.*_00\.png$", files[0]);
        byte[] png = File.ReadAllBytes(files[0]);
        // The leading bytes are checked, so a non-PNG file with a .png name would fail.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
        // After one shot, the next name ends in _01.
        Assert.Contains("_01.png", shots.ScreenShotName(64, 32));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void BlurAndOutlinePutTheirValuesIntoTheirMaterial()
    {
        var cam = Make("Camera").AddComponent<Camera>();
        var blurred = Make("Bush");
        var bushSprite = blurred.AddComponent<SpriteRenderer>();
        var blur = Add<Blur>(blurred, ("intensity", 0.7f), ("lodValue", 2));
        var outlined = Make("Chest", 1f, 0f);
        var chestSprite = outlined.AddComponent<SpriteRenderer>();
        Add<Outline>(outlined, ("color", Color.red), ("thickness", 3f), ("fill", false));
        // Blur and Outline each give their sprite a material using their shader and copy their
        // fields into its properties. Intensity 0.7 goes to _Intensity and lodValue 2 to
        // _LODValue, and the outline's fill of false is stored as 0.
        Host.Step();
        Assert.Equal("Filters2D/Blur", bushSprite.sharedMaterial.shader.name);
        Assert.Equal(0.7f, bushSprite.sharedMaterial.GetFloat("_Intensity"), 4);
        Assert.Equal(2, bushSprite.sharedMaterial.GetInt("_LODValue"));
        Assert.Equal(new Vector4(0.5f, 0.5f, 0f, 0f), bushSprite.sharedMaterial.GetVector("_Pivot"));
        Assert.Equal(Color.red, chestSprite.sharedMaterial.GetColor("_Color"));
        Assert.Equal(3f, chestSprite.sharedMaterial.GetFloat("_Thickness"));
        Assert.Equal(0f, chestSprite.sharedMaterial.GetFloat("_Fill"));
        // Disabling takes the blur shader off the sprite and enabling puts it back, each without a
        // step in between.
        blurred.SetActive(false);
        Assert.NotEqual("Filters2D/Blur", bushSprite.sharedMaterial.shader.name);
        blurred.SetActive(true);
        Assert.Equal("Filters2D/Blur", bushSprite.sharedMaterial.shader.name);
    }

    [Fact]
    public void FGBlurCompositesTheForegroundCameraInOnRenderImage()
    {
        var fg = Make("FGCamera").AddComponent<Camera>();
        fg.enabled = false;
        var main = Make("MainCamera");
        main.AddComponent<Camera>();
        Add<FGBlur>(main, ("fgCamera", fg), ("shader", Shader.Find("Hidden/FGBlur")));
        int blits = Graphics.blitCount;
        Host.Step(2);
        // The foreground camera is left disabled yet must have rendered once per step. Two blits
        // are counted per frame, and its target texture must be cleared again by the end.
        Assert.Equal(2, fg.renderCount);
        Assert.Equal(blits + 4, Graphics.blitCount);
        Assert.Null(fg.targetTexture);
    }

    [Fact]
    public void FGBlurDestroysItsMaterialWhenDisabledAndMakesANewOneWhenEnabled()
    {
        var main = Make("MainCamera");
        var blur = Add<FGBlur>(main, ("shader", Shader.Find("Hidden/FGBlur")));
        var first = (Material)Get(blur, "mat");
        blur.enabled = false;
        Host.Step();
        // Unity's == reports a destroyed object as null even though the reference itself is still
        // set, which is why the check uses == rather than Assert.Null.
        Assert.True(first == null);
        blur.enabled = true;
        Assert.True((Material)Get(blur, "mat") != null);
    }

    [Fact]
    public void FPSDisplayShowsItsLabel()
    {
        Add<FPSDisplay>(Make("FPS"));
        Host.Step(120);
        // The label reads 16.x ms and 60 fps, one frame's time at sixty frames a second.
        Assert.Matches(@"^16\.\d ms \(60 fps\)$", GUI.lastLabel);
    }

    [Fact]
    public void PushableJumpThroughTurnsBackWhenTipped()
    {
        var player = Make("Maddi");
        Box(player, 1f, 2f);
        player.AddComponent<CircleCollider2D>();
        var crate = Make("Crate");
        Box(crate, 1f, 1f);
        Add<PushableJumpThrough>(crate, ("playerObj", player));
        crate.transform.Rotate(0f, 0f, 60f);
        // After one step a 60 degree tilt must read 331, which is 29 degrees past upright on the
        // other side.
        Host.Step();
        Assert.Equal(331f, crate.transform.eulerAngles.z, 2);
        crate.transform.Rotate(0f, 0f, -60f);
        Host.Step();
        // Euler angles wrap into 0 to 360, so upright may read just under 360 as well as just over
        // 0.
        float z = crate.transform.eulerAngles.z;
        Assert.True(z < 0.01f || z > 359.99f, "upright again, not " + z);
    }

    [Fact]
    public void DamageStatusFlagsAreReadOnce()
    {
        var enemy = Make("Skele");
        var status = Add<DamageStatus>(enemy);
        status.setChomped(true, 5);
        status.setPogod(true);
        status.setHeld(true);
        // The chomped and pogo flags clear when read, so a second read is false. The chomp damage
        // of 5 survives the read of its flag.
        Assert.True(status.getChomped());
        Assert.False(status.getChomped());
        Assert.Equal(5, status.getChompDmg());
        Assert.True(status.getPogod());
        Assert.False(status.getPogod());
        Assert.True(status.getHeld());
        // The held flag, read true once, is cleared by deactivating and reactivating the object.
        enemy.SetActive(false);
        enemy.SetActive(true);
        Assert.False(status.getHeld());
    }
}
