/*
 * Checks zone switching, the audio mix, the camera and the flame's appearance by driving the game
 * through the Play helpers and reading state after a number of frames. Most checks wait long
 * enough for smoothed values such as volume or camera position to settle before comparing them.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class WorldTests
{
    /// <summary>
    /// The house's wind renderer is told apart from other WindMass renderers by being above y = 60.
    /// </summary>
    static ParticleSystemRenderer HouseWind() =>
        Object.FindObjectsByType<ParticleSystemRenderer>(FindObjectsSortMode.None).First(r => r.name == "WindMass" && r.transform.position.y > 60);

    [Fact]
    public void Job33_Zones()
    {
        Start(); Frames(1);
        Assert.Equal(1, Gm.Zone);
        Assert.True(HouseWind().enabled);
        Assert.True(Gm.JumpToZone(3));
        // JumpToZone moves the flame at once to zoneStart[2], the start of zone 3. Zone, the wind
        // and the sparks update one frame later.
        Assert.Equal(Gm.zoneStart[2].x, X);
        Frames(1);
        Assert.Equal(3, Gm.Zone);
        Assert.False(HouseWind().enabled);
        Assert.True(F.sparks.GetComponent<ParticleSystemRenderer>().enabled);
    }

    [Fact]
    public void Job33_JumpToABadZoneChangesNothing()
    {
        At(1, 30, 81.7f);
        var cp = Gm.Checkpoint;
        // Zones 0 and 4 are rejected with false, and neither the flame nor the checkpoint moves.
        Assert.False(Gm.JumpToZone(0));
        Assert.False(Gm.JumpToZone(4));
        Assert.Equal(30, X);
        Assert.Equal(cp, Gm.Checkpoint);
    }

    static AudioSource Source(string name) => Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).First(s => s.name == name);

    [Fact]
    public void Job34_MusicAndAmbience()
    {
        // 120 frames let the music volume settle before it is compared with the menu level.
        Title(); Frames(120);
        var music = Source("Music");
        Assert.Equal(GameAudio.MusicMenu, music.volume, 2);
        Keys(1, "enter"); Frames(30); Keys(1, "esc"); Frames(120);
        Assert.Equal(GameAudio.MusicGame, music.volume, 2);
        Assert.Equal("AmbLobby", GameAudio.I.AmbientClip.name);
        Assert.True(GameAudio.I.AmbientVolume > 0);
        Gm.JumpToZone(3); Frames(2);
        Assert.Equal("AmbForest", GameAudio.I.AmbientClip.name);
    }

    [Fact]
    public void Job34_PoolStealsTheOldestThrottlesAndSilencesFarSounds()
    {
        Title();
        // Eight Jump sounds are played one per frame. Dash then replaces Sfx0, the oldest, while
        // Sfx1 still holds Jump.
        for (int i = 0; i < 8; i++) { GameAudio.Play(Snd.Jump); Frames(1); }
        GameAudio.Play(Snd.Dash);
        Assert.Equal("Dash", Source("Sfx0").clip.name);
        Assert.Equal("Jump", Source("Sfx1").clip.name);
        Host.Sounds.Clear();
        // Two identical DropHit sounds in one frame produce a single play on Sfx2, with pitch
        // within 0.05 of 1.
        GameAudio.Play(Snd.DropHit, P.transform.position); GameAudio.Play(Snd.DropHit, P.transform.position);
        Assert.Single(Host.Sounds);
        Assert.InRange(Source("Sfx2").pitch, 0.95f, 1.05f);
        // A sound at x = 300, far from the flame, is not played at all.
        GameAudio.Play(Snd.Candle, new Vector3(300, 81));
        Assert.DoesNotContain("Candle", Host.Sounds);
    }

    [Fact]
    public void Job34_CrackleFollowsSizeAndHissWhenWeak()
    {
        At(1, 104, 81.7f);
        Frames(120);
        float normal = GameAudio.I.CrackleVolume;
        // W enlarges the flame, which must raise the crackle by more than 0.05. The hiss starts
        // only once fuel drops to 0.1.
        Keys(1, "w"); Frames(120);
        Assert.True(GameAudio.I.CrackleVolume > normal + 0.05f);
        Assert.Equal(0, GameAudio.I.HissVolume);
        F.fuel = 0.1f; Frames(60);
        Assert.True(GameAudio.I.HissVolume > 0.3f);
    }

    [Fact]
    public void Job35_Camera()
    {
        At(1, 100, 81.7f);
        var cam = Camera.main.transform;
        Frames(180);
        // The camera settles 1.5 ahead of the flame in the direction it faces. Near x = 2 it stops
        // at x = 8.
        Assert.Equal(X + 1.5f, cam.position.x, 1);
        Keys(10, "a"); Frames(180);
        Assert.Equal(X - 1.5f, cam.position.x, 1);
        P.Respawn(new Vector3(2, 81.7f)); Frames(180);
        Assert.Equal(8, cam.position.x, 1);
        // Establish pulls the camera back to show (150, 90): after 55 frames it is beyond z = -25
        // and past x = 100, then it settles back to z = -13.
        CamFollow.I.Establish(new Vector3(150, 90), 1);
        Frames(55);
        Assert.True(cam.position.z < -25 && cam.position.x > 100);
        Frames(180);
        Assert.Equal(-13, cam.position.z, 1);
    }

    [Fact]
    public void Job36_FlameLook()
    {
        At(1, 104, 81.7f);
        var look = F.visual.GetComponent<IgniVisual>();
        Frames(10);
        Assert.Equal(9.6f, F.flameLight.range, 2);
        // Standing shows the idle sprite, and 20 frames of A show the run sprite flipped.
        Assert.Same(look.idle, look.body.sprite);
        Keys(20, "a");
        Assert.Same(look.run, look.body.sprite);
        Assert.True(look.body.flipX);
        Keys(3, "space");
        // Jumping stretches the flame upward. The loop then looks for any grounded frame where the
        // flame is at least 5% wider than tall.
        Assert.True(F.visual.localScale.y > F.visual.localScale.x * 1.1f);
        bool squashed = false;
        for (int i = 0; i < 60; i++) { Frames(1); squashed |= P.Grounded && F.visual.localScale.x > F.visual.localScale.y * 1.05f; }
        Assert.True(squashed);
        Assert.True(F.visual.rotation.x > 0.08f);
        Keys(1, "w"); Frames(20);
        // Pressing W raises the light range from 9.6 to 14, and at 0.1 fuel the body's green
        // channel falls below half.
        Assert.Equal(14, F.flameLight.range, 2);
        float lit = look.body.color.g;
        F.fuel = 0.1f; Frames(1);
        Assert.True(look.body.color.g < lit / 2);
        var bob = Near<Bob>(50, 82);
        float y = bob.transform.position.y;
        Frames(30);
        Assert.NotEqual(y, bob.transform.position.y);
        // A Bob must move within 30 frames, and the raft mesh near (40, 25) must have 24 vertices.
        Assert.Equal(24, Near<Raft>(40, 25).GetComponent<MeshFilter>().sharedMesh.vertices.Length);
    }
}
