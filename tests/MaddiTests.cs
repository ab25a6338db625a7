using System.Linq;
using UnityEngine;
using Xunit;

public class MaddiTests : MaddiTest
{
    [Fact]
    public void TheHorizontalAxisWalksMaddiAndAWallStopsHer()
    {
        Host.Step(5);
        float start = At.x;
        Hold("Horizontal", 1f, 30);
        Assert.True(At.x > start + 2f, "walked right to " + At.x);
        Hold("Horizontal", -1f, 300);
        Assert.Equal(-10f + 0.5f, At.x, 1);
        Assert.Equal(0f, At.y, 2);
    }
}
