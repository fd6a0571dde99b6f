/*
 * These tests drive the game through the Play helpers (Start, At, Frames, Keys) and then check the
 * player's position, the flame's fuel, form and death state, and the sounds recorded in
 * Host.Sounds, where the stub AudioSource adds a clip's name each time it plays. Each test runs
 * its frames in order, so every assertion depends on how many frames ran before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class FlameTests
{
    [Fact]
    public void Job10_WalkAndJump()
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
    }

    /// <summary>
    /// Places the player, presses d, or w for the big form, and waits 20 frames. It then holds
    /// space for hold frames and returns the highest Y seen over the next 40 frames, minus a fixed
    /// 81.3.
    /// </summary>
    static float Peak(int hold, bool big = false)
    {
        At(1, 104, 81.7f);
        Keys(1, big ? "w" : "d");
        Frames(20);
        float top = Y;
        Keys(hold, "space");
        for (int i = 0; i < 40; i++) { Frames(1); top = Mathf.Max(top, Y); }
        return top - 81.3f;
    }

    [Fact]
    public void Job10_BigJumpsHigherAndAShortPressCutsTheJump()
    {
        float full = Peak(30), small = Peak(2), big = Peak(30, true);
        // A full jump must rise more than 3. A 2-frame press must peak at least 1 lower, and the
        // big form at least 0.3 higher. The failure message prints all three heights.
        Assert.True(full > 3 && small < full - 1 && big > full + 0.3f, $"{small} {full} {big}");
    }

    [Fact]
    public void Job10_JumpBufferAndCoyoteTime()
    {
        // The player starts slightly above the spawn height used elsewhere, and space is pressed
        // after 6 frames. If the press is kept and used once the player can jump, Y is still above
        // 82.2 fifteen frames later.
        At(1, 104, 82.3f);
        Frames(6);
        Keys(1, "space");
        Frames(15);
        Assert.True(Y > 82.2f);
        At(1, 197, 81.7f);
        Frames(5);
        // Walks right one frame at a time until X reaches 199.35, or for at most 100 frames. Space
        // is pressed only after that.
        for (int i = 0; i < 100 && X < 199.35f; i++) Keys(1, "d");
        Keys(10, "d", "space");
        Assert.True(Y > 81.9f);
    }

    [Fact]
    public void Job11_Dash()
    {
        At(1, 104, 81.7f);
        Frames(10);
        float x0 = X, f0 = F.fuel;
        Keys(1, "shift");
        Frames(30);
        Assert.InRange(X - x0, 2.8f, 4f);
        Assert.True(f0 - F.fuel >= 0.15f);
        Assert.True(Heard("Dash"));
    }

    [Fact]
    public void Job11_DashCooldownAndFuelFloor()
    {
        At(1, 104, 81.7f);
        Frames(10);
        Keys(1, "x"); Frames(10); Keys(1, "k");
        // This assertion passes when the collection holds exactly one "Dash". So the second dash
        // key, pressed 10 frames after the first, plays no second dash sound.
        Assert.Single(Host.Sounds, "Dash");
        Frames(40);
        // With this much fuel, a dash must leave X unchanged to 2 decimals.
        F.fuel = 0.155f;
        float x0 = X;
        Keys(1, "shift"); Frames(20);
        Assert.Equal(x0, X, 2);
    }

    [Fact]
    public void Job12_Form()
    {
        At(1, 104, 81.7f);
        Frames(10);
        Keys(1, "w"); Frames(20);
        Assert.Equal(Flame.Form.Big, F.CurrentForm);
        Assert.Equal(1, F.size);
        Assert.Equal(0.406f, P.H, 3);
        Assert.True(Heard("GrowBig"));
        Keys(1, "s"); Keys(1, "down"); Frames(20);
        Assert.Equal(Flame.Form.Small, F.CurrentForm);
        Assert.Equal(0.206f, P.H, 3);
    }

    [Fact]
    public void Job12_GrowingNeedsRoom()
    {
        // Growing here has to push the player right past X 0.4. At the second spot the flame must
        // stay small.
        At(1, 0.31f, 81.62f);
        Frames(2);
        Keys(1, "w"); Frames(20);
        Assert.Equal(1, F.size);
        Assert.True(X > 0.4f);
        At(2, 307, 25.5f);
        F.SetForm(Flame.Form.Small);
        Frames(10); Keys(1, "w"); Frames(20);
        Assert.True(F.IsSmall);
    }

    [Fact]
    public void Job13_FuelDeathAndRespawn()
    {
        Start();
        float f0 = F.fuel;
        Frames(60);
        Assert.True(F.fuel < f0);
        P.Respawn(new Vector3(30, 81.7f));
        // One frame on this fuel is enough to put the flame out and count a death.
        F.fuel = 0.0001f;
        Frames(1);
        Assert.True(F.Dead);
        Assert.Equal(1, Gm.Deaths);
        // The flame is still out after 60 frames and alive after 20 more. It then stands at the
        // checkpoint's X with fuel between 0.78 and 0.8.
        Frames(60);
        Assert.True(F.Dead);
        Frames(20);
        Assert.False(F.Dead);
        Assert.Equal(Gm.Checkpoint.x, X);
        Assert.InRange(F.fuel, 0.78f, 0.8f);
        Assert.True(Heard("Respawn"), string.Join(" ", Host.Sounds));
    }

    [Fact]
    public void Job13_RespawnBringsBackPapersAndRefreezingIce()
    {
        At(1, 25, 81.7f);
        var paper = Near<Paper>(25, 81.6f);
        Frames(1);
        Assert.False(paper.gameObject.activeSelf);
        var ice = Near<Ice>(150, 3);
        ice.Melt();
        // The 80 frames cover the death and the respawn. The touched paper must come back and the
        // melted ice must be whole again.
        F.Kill(); Frames(80);
        Assert.True(paper.gameObject.activeSelf);
        Assert.False(ice.Broken);
    }

    [Fact]
    public void Job13_FallingOrLeavingTheMapPutsOut()
    {
        // Checks two ways of dying. One start falls on level 3, and the other is placed far right
        // on level 1, where the flame is still alive after 10 frames and out after 5 more.
        At(3, 30, -2.9f);
        Frames(10);
        Assert.True(F.Dead);
        At(1, 500, 81.7f);
        Frames(10);
        Assert.False(F.Dead);
        Frames(5);
        Assert.True(F.Dead);
    }
}
