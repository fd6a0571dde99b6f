using UnityEngine;
using Xunit;
using static Play;

public class FlameTests
{
    [Fact]
    public void WalkAndJump()
    {
        Start();
        Assert.Equal(GameManager.State.Play, Gm.state);
        Frames(30);
        float y0 = Y, x0 = X;
        Keys(30, "d");
        Assert.True(X > x0 + 1.5f);
        Assert.Equal(y0, Y, 2);
        Keys(8, "space");
        Assert.True(Y > y0 + 1);
        Frames(60);
        Assert.Equal(y0, Y, 2);
        P.Respawn(new Vector3(1, y0));
        Keys(30, "a");
        Assert.True(X >= P.H);
        At(2, 135, 25.6f);
        Keys(60, "space");
        Assert.True(Y > 30);
    }
}
