/*
 * Tests several small helper components by giving them set values, stepping once or a few times
 * and reading what they did: sprite alpha fading with distance, position rounding, the map
 * camera's follow, and high-resolution screenshots written to a folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class FirstScriptsRulesTests : SceneTest
{
    [Fact]
    public void DistanceFadeInverseFadeAndSingleAxisChecks()
    {
        var player = Make("Player", 0f, 0f);
        var near = Make("Near", 3f, 40f);
        var nearSprite = near.AddComponent<SpriteRenderer>();
        Add<DistanceFade>(near, ("m_ObjToTrack", player.transform), ("m_MaxDist", 10f), ("m_Check_X_Only", true));
        var far = Make("Far", 30f, 0f);
        var farSprite = far.AddComponent<SpriteRenderer>();
        Add<DistanceFade>(far, ("m_ObjToTrack", player.transform), ("m_MaxDist", 10f), ("m_InverseFade", true));
        Host.Step();
        // The 40 in y is ignored with x only, so the distance is 3 of a maximum 10: 1 - 3/10 gives
        // 0.7.
        Assert.Equal(0.7f, nearSprite.color.a, 3);
        // Inverse fade at 30, past the maximum 10, shows fully.
        Assert.Equal(1f, farSprite.color.a, 3);
        far.transform.position = new Vector3(2f, 0f, 0f);
        Host.Step();
        // At a distance of 2, inverse fade gives 2/10.
        Assert.Equal(0.2f, farSprite.color.a, 3);
    }

    [Fact]
    public void DecimalPositionClampFollowsItsDecimalPlacesAndLeavesAStillObject()
    {
        var go = Make("Prop", 0.123456f, 0f);
        var clamp = Add<DecimalPositionClamp>(go, ("m_Decimal_Places", 2));
        Host.Step();
        // The object hasn't moved yet, so two decimal places leave its position as set.
        Assert.Equal(0.123456f, go.transform.position.x, 6);
        clamp.setDecimalPlaces(0);
        go.transform.position = new Vector3(2.6f, 0f, 0f);
        Host.Step();
        // Zero places round 2.6 to 3, on a grid of 10^0 = 1.
        Assert.Equal(3f, go.transform.position.x);
        Assert.Equal(1f, clamp.getGridSize());
    }

    [Fact]
    public void MapCamFollowDoesNotClampWhereItsLimitsAreUnset()
    {
        var cursor = Make("Cursor", -50f, 80f);
        var cam = Make("MapCam");
        Add<MapCamFollow>(cam, ("objToFollow", cursor));
        Host.Step();
        // Unset limits leave the cursor's x and y as they are, with the camera at z -10.
        Assert.Equal(new Vector3(-50f, 80f, -10f), cam.transform.position);
    }

    [Fact]
    public void HiResScreenShotsTakesNoneWhenOffAndEveryHeldFrameInUberMode()
    {
        // Uses a new folder each run, so files from other runs aren't counted. It is deleted at
        // the end.
        string folder = Path.Combine(Path.GetTempPath(), "shots-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var off = Make("Off");
        off.AddComponent<Camera>();
        Add<HiResScreenShots>(off, ("storPicsTo", folder), ("key", "o"), ("resWidth", 8), ("resHeight", 8));
        var uber = Make("Uber");
        uber.AddComponent<Camera>();
        Add<HiResScreenShots>(uber, ("canTakePics", true), ("uberMode", true), ("storPicsTo", folder), ("key", "u"), ("resWidth", 8), ("resHeight", 8));
        Input.SetKey("o", true);
        Host.Step(3);
        // The first camera doesn't set canTakePics, and holding its key writes nothing.
        Assert.Empty(Directory.GetFiles(folder));
        Input.SetKey("u", true);
        Host.Step(3);
        // In uber mode, holding the key writes one shot for each of the three steps.
        Assert.Equal(3, Directory.GetFiles(folder).Length);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void HiResScreenShotsFallsBackToTheDataPathWhenItsFolderIsMissing()
    {
        var cam = Make("Camera");
        cam.AddComponent<Camera>();
        var shots = Add<HiResScreenShots>(cam, ("canTakePics", true), ("storPicsTo", "/no/such/folder"));
        Host.Step();
        // A folder that doesn't exist is replaced by Application.dataPath.
        Assert.Equal(Application.dataPath, Get(shots, "storPicsTo"));
    }
}
