/*
 * Tests individual level pieces by driving the game frame by frame and checking the flame's fuel,
 * the checkpoint, recorded sounds and the state of objects. Each test starts with At, which loads
 * the title, skips the story, jumps to a zone, places the flame and clears the sound list, so
 * Heard only sees sounds played after that point. Frames, Keys and Hold then advance time. Hold
 * re-places the flame on every frame, so it stays over a piece despite physics, and it can stop
 * early on a condition. Near returns the component of a type closest to the given point, so the
 * coordinates choose which piece is tested.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class PieceTests
{
    [Fact]
    public void Job14_Candle()
    {
        At(1, 10, 81.7f);
        var candle = Near<Candle>(10, 81.3f);
        // Fuel starts low so the refill can be measured: from 0.4 it must pass 0.89 after a single
        // frame.
        F.fuel = 0.4f;
        Frames(1);
        Assert.True(candle.lit && candle.lightSrc.enabled && candle.flameVis.activeSelf);
        // The checkpoint is expected at (10, 81.8), not at the flame's own spot (10, 81.7).
        Assert.Equal(new Vector3(10, 81.8f), Gm.Checkpoint);
        Assert.True(F.fuel > 0.89f);
        Assert.True(Heard("Candle"));
        // Once the candle is lit, another 60 frames beside it must still lift fuel from 0.5 above
        // 0.7.
        F.fuel = 0.5f;
        Frames(60);
        Assert.True(F.fuel > 0.7f);
    }

    [Fact]
    public void Job15_CheckpointBox()
    {
        At(1, 225, 65.7f);
        Frames(1);
        Assert.Equal(new Vector3(225, 65.7f), Gm.Checkpoint);
        // The checkpoint is reset to zero and the flame held on the box for two more frames. It
        // must stay at zero, so the box does not set it again on every frame.
        Gm.SetCheckpoint(Vector3.zero);
        Hold(225, 65.7f, 2);
        Assert.Equal(Vector3.zero, Gm.Checkpoint);
    }

    [Fact]
    public void Job16_Paper()
    {
        At(2, 70, 25.6f);
        var paper = Near<Paper>(70, 25.5f);
        // f0 keeps the starting 0.5. The paper must add more than 0.29 in one frame and deactivate
        // itself.
        float f0 = F.fuel = 0.5f;
        Frames(1);
        Assert.True(F.fuel > f0 + 0.29f);
        Assert.False(paper.gameObject.activeSelf);
        Assert.True(Heard("Pickup"));
    }

    [Fact]
    public void Job16_PaperTakenBeforeACheckpointStaysTaken()
    {
        At(1, 25, 81.7f);
        var paper = Near<Paper>(25, 81.6f);
        Frames(1);
        // The flame respawns at the candle from Job14 and gets one frame to record a checkpoint
        // after the paper was taken. It then dies and gets 80 frames to respawn, and the paper
        // must not come back.
        P.Respawn(new Vector3(10, 81.7f)); Frames(1);
        F.Kill(); Frames(80);
        Assert.False(paper.gameObject.activeSelf);
    }

    [Fact]
    public void Job17_Cobweb()
    {
        At(1, 98, 81.7f);
        var web = Near<Cobweb>(98, 81.8f);
        float f0 = F.fuel;
        Frames(2);
        // Assert.False on a component uses Unity's bool conversion, which is false once the object
        // has been destroyed.
        Assert.False(web);
        Assert.True(F.fuel < f0 - 0.05f);
        Assert.True(Heard("Cobweb"));
    }

    [Fact]
    public void Job18_Puddle()
    {
        At(1, 86, 81.7f);
        Frames(1);
        // The first frame is left out, so only 30 frames of standing in the puddle are measured.
        float f0 = F.fuel;
        Frames(30);
        Assert.True(f0 - F.fuel > 0.3f);
        Assert.True(Heard("DropHit"));
    }

    [Fact]
    public void Job19_Drips()
    {
        At(1, 84, 81.7f);
        float f0 = F.fuel;
        // 150 frames give at least one drip time to fall near the flame.
        Frames(150);
        Assert.True(Heard("DripLandWater"));
        Assert.True(F.fuel < f0 - 0.2f);
    }

    [Fact]
    public void Job19_DropsEndOnSolidsWaitWhileNotPlayingAndIceDripsCostLittle()
    {
        At(1, 100, 81.7f);
        // The spawner at (84, 85.3) is the drip source from Job19_Drips. The flame stands away at
        // x = 100, so the drops must end on solid ground without the water-landing sound.
        var drips = Near<DripSpawner>(84, 85.3f);
        Frames(150);
        Assert.True(Heard("DropWater"));
        Assert.DoesNotContain("DripLandWater", Host.Sounds);
        // Esc pauses play. TimeToDrop must not change during 200 paused frames, and the second Esc
        // resumes.
        Keys(1, "esc");
        float wait = drips.TimeToDrop;
        Frames(200);
        Assert.Equal(wait, drips.TimeToDrop);
        Keys(1, "esc");
        Gm.JumpToZone(3); Frames(30);
        var drop = Object.FindObjectsByType<Drop>(FindObjectsSortMode.None).First();
        float f0 = F.fuel;
        Host.Sounds.Clear();
        // The drop's coordinates are read once, when Hold is called, so the flame waits 0.6 below
        // where the drop was. Hold stops when IceDrip is heard or after 10 frames.
        Hold(drop.transform.position.x, drop.transform.position.y - 0.6f, 10, () => Heard("IceDrip"));
        Assert.True(Heard("IceDrip"));
        Assert.InRange(f0 - F.fuel, 0.03f, 0.06f);
    }

    [Fact]
    public void Job20_ColdZone()
    {
        At(1, 104, 81.7f);
        // Two frames are skipped before each measurement, so settling after placement is not
        // counted.
        Frames(2);
        float f0 = F.fuel;
        Frames(60);
        float warm = f0 - F.fuel;
        P.Respawn(new Vector3(118, 81.7f)); Frames(2);
        f0 = F.fuel;
        Frames(60);
        // Drain over 60 frames at x = 118 is compared with drain at x = 104. The ratio must round
        // to 1.5 at one decimal: for example, 0.10 warm against 0.15 cold.
        Assert.Equal(1.5f, (f0 - F.fuel) / warm, 1);
    }

    [Fact]
    public void Job21_FanAndCurtain()
    {
        At(1, 44, 81.7f);
        var fan = Near<Fan>(46, 81.8f);
        // The Billboard's roll measures how far the flame leans in the wind.
        var board = F.visual.GetComponent<Billboard>();
        float f0 = F.fuel, minX = X, lean = 0;
        bool flapped = false;
        // Gusts are brief, so the loop keeps the smallest x, the largest lean and whether the
        // curtain wind was ever active, instead of checking only the final frame.
        for (int i = 0; i < 300; i++) { Frames(1); minX = Mathf.Min(minX, X); lean = Mathf.Max(lean, board.roll); flapped |= fan.curtainWind.activeSelf; }
        Assert.True(lean > 20);
        // Starting from x = 44, a minimum below 42 means the gust pushed the flame at least 2
        // units left.
        Assert.True(minX < 42);
        Assert.True(f0 - F.fuel > 0.25f);
        Assert.True(flapped);
        Assert.True(Heard("WindWarning") && Heard("WindGust") && Heard("CurtainFlap"));
    }

    [Fact]
    public void Job21_FurnitureSheltersFromTheGust()
    {
        At(1, 38.5f, 81.7f);
        Frames(300);
        // Behind furniture at x = 38.5, the flame must stay at 38.5 to one decimal through 300
        // frames of gusts.
        Assert.Equal(38.5f, X, 1);
    }

    [Fact]
    public void Job22_Ice()
    {
        At(1, 139.1f, 81.7f);
        var ice = Near<Ice>(140, 82.3f);
        // The ice must survive 60 frames and be gone by frame 80, which bounds the melting time.
        Frames(60);
        Assert.True(ice);
        Frames(20);
        Assert.False(ice);
        Assert.True(Heard("IceMelt"));
    }

    [Fact]
    public void Job22_ThinIceHoldsOnlyTheSmallFlameAndHeatOnlyIceWaits()
    {
        At(3, 62, 3.7f);
        var thin = Near<Ice>(62, 3);
        Frames(2);
        // In its starting form, the flame breaks the thin ice within two frames.
        Assert.False(thin);
        At(3, 62, 3.6f);
        F.SetForm(Flame.Form.Small);
        // Near is called again because the earlier reference points to a destroyed object.
        thin = Near<Ice>(62, 3);
        Frames(60);
        Assert.True(thin);
        // One frame of Shift breaks the thin ice even under the small flame.
        Keys(1, "shift"); Frames(1);
        Assert.False(thin);
        At(1, 387.2f, 65.7f);
        Frames(240);
        // The ice near (388, 66.3) must still be at x = 388 after 240 frames beside the flame.
        Assert.True(Near<Ice>(388, 66.3f).transform.position.x == 388);
    }

    [Fact]
    public void Job22_RefreezeWaitsWhileTheFlameStandsInIt()
    {
        At(3, 170, 3.7f);
        var ice = Near<Ice>(150, 3);
        ice.Melt();
        // Melt breaks the ice directly. Holding the flame inside it for 300 frames checks that it
        // stays broken while occupied.
        Hold(150, 3.4f, 300);
        Assert.True(ice.Broken);
        P.Respawn(new Vector3(165, 3.7f));
        // Once the flame moves away, the refreeze sound must play within 30 frames and the ice
        // must be whole within 40 more.
        Frames(30);
        Assert.True(Heard("IceRefreeze"));
        Frames(40);
        Assert.False(ice.Broken);
    }

    [Fact]
    public void Job23_RopesDropBridgesAndOpenHatches()
    {
        At(1, 202, 85.3f);
        var rope = Near<Rope>(202, 85.3f);
        // This takes the bridge nearest the origin. The test relies on it being the one that this
        // rope holds.
        var bridge = Near<Bridge>(0, 0);
        // Hold ends when the rope is destroyed or after 60 frames. If the assert fails, the
        // recorded sounds are printed.
        Hold(202, 85.3f, 60, () => !rope);
        Assert.True(Heard("RopeBurn") && Heard("FallWardrobe"), string.Join(" ", Host.Sounds));
        Frames(30);
        Assert.True(bridge.Landed && bridge.transform.GetChild(0).gameObject.activeSelf);
        At(1, 403, 65.7f);
        var hatch = Near<Hatch>(0, 0);
        // The hatch opens while the flame is held at it, and its first child is then deactivated.
        Hold(403, 65.7f, 60, () => hatch.Open);
        Assert.True(hatch.Open && Heard("Hatch"));
        Assert.False(hatch.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void Job23_AFallingPiecePutsOutTheFlame()
    {
        At(1, 202, 85.3f);
        var rope = Near<Rope>(202, 85.3f);
        Hold(202, 85.3f, 60, () => !rope);
        // After the rope burns, the flame is held at y = 81, under the falling piece, for 30
        // frames and must die.
        Hold(202, 81, 30);
        Assert.True(F.Dead);
    }

    [Fact]
    public void Job24_ShaftFan()
    {
        At(2, 276.3f, 41.2f);
        var fan = Near<ShaftFan>(274, 44.5f);
        // Five frames start the fan's looping sound. That source is found by its name,
        // Loop_FanLoop.
        Hold(276.3f, 41.2f, 5);
        var loop = Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).First(s => s.name == "Loop_FanLoop");
        Assert.True(loop.isPlaying);
        Hold(276.3f, 41.2f, 90, () => fan.Stopped);
        Assert.True(fan.Stopped && Heard("FanStop"));
        // After the fan stops, 60 more frames let the loop end. The blade angle's cosine must be 0
        // to two decimals, as at π/2.
        Hold(276.3f, 41.2f, 60);
        Assert.False(loop.isPlaying);
        Assert.Equal(0, Mathf.Cos(fan.angle), 2);
    }

    [Fact]
    public void Job24_TurningBladesPutOutTheFlame()
    {
        // A flame placed among the blades dies on its first frame.
        At(2, 274.2f, 44.5f);
        Frames(1);
        Assert.True(F.Dead);
    }

    [Fact]
    public void Job25_VentLifts()
    {
        At(2, 135, 25.6f);
        // Over the vent alone, the flame stays below y = 26 for 30 frames. Only 60 frames of
        // jumping carry it above 30.
        Frames(30);
        Assert.True(Y < 26);
        Keys(60, "space");
        Assert.True(Y > 30);
    }

    [Fact]
    public void Job26_Methane()
    {
        At(2, 85, 25.6f);
        float f0 = F.fuel;
        // The burst fires on its own timing, so the loop waits up to 200 frames for its sound.
        for (int i = 0; i < 200 && !Heard("Methane"); i++) Frames(1);
        Assert.True(F.fuel > f0 + 0.1f);
        Frames(10);
        Assert.True(Y > 26);
        // Ten frames after the burst, the flame has risen but stays at x = 85 to one decimal, so
        // the push is straight up.
        Assert.Equal(85, X, 1);
    }

    [Fact]
    public void Job26_BigFlameIsThrownSidewaysAndBubblesPop()
    {
        At(2, 85, 25.6f);
        // With W pressed first, the same burst throws the flame more than 0.5 sideways.
        Keys(1, "w");
        for (int i = 0; i < 200 && !Heard("Methane"); i++) Frames(1);
        Frames(10);
        Assert.True(Mathf.Abs(X - 85) > 0.5f);
        At(2, 60, 25.6f);
        Frames(130);
        // After 130 frames at x = 60, a bubble exists. It must still exist 300 frames later and be
        // gone within the following 60.
        var bubble = Object.FindFirstObjectByType<Methane>();
        Frames(60 * 5);
        Assert.True(bubble);
        Frames(60 * 1);
        Assert.False(bubble);
    }

    [Fact]
    public void Job27_Pit()
    {
        // At y = 24 in the pit, the flame dies on the first frame with a splash.
        At(2, 9.5f, 24);
        Frames(1);
        Assert.True(F.Dead);
        Assert.True(Heard("Splash"));
    }

    [Fact]
    public void Job28_Rafts()
    {
        At(2, 2, 25.6f);
        // Only rafts left of x = 50 are counted, and there must be at least three.
        var rafts = Object.FindObjectsByType<Raft>(FindObjectsSortMode.None).Where(r => r.transform.position.x < 50).ToArray();
        Assert.True(rafts.Length >= 3);
        // The leftmost raft that has risen and is not sinking is chosen, and the flame is placed
        // 0.33 above its top.
        var raft = rafts.Where(r => r.Risen && !r.Sinking).OrderBy(r => r.transform.position.x).First();
        P.Respawn(new Vector3(raft.transform.position.x, raft.Top + 0.33f));
        Frames(5);
        float x0 = X;
        Frames(60);
        // Riding for 60 frames must carry the flame right by 1.3 to 1.7 units.
        Assert.InRange(X - x0, 1.3f, 1.7f);
        Assert.True(Heard("Raft"));
        // After 780 frames this raft has been destroyed, yet some raft still exists left of x =
        // 50.
        Frames(60 * 13);
        Assert.False(raft);
        Assert.Contains(Object.FindObjectsByType<Raft>(FindObjectsSortMode.None), r => r.transform.position.x < 50);
    }

    [Fact]
    public void Job29_GiveFlame()
    {
        At(1, 376, 65.7f);
        var giver = Near<GiveFlame>(376, 66.8f);
        Frames(1);
        Assert.True(Shows("Держи E"));
        // Thirty frames of E show the progress label and start the give sound. Forty more finish
        // the handover, which must cost over 0.3 fuel.
        Keys(30, "e");
        Assert.True(Shows("Отдаю пламя…") && Heard("BoilerGive"));
        float f0 = F.fuel;
        Keys(40, "e");
        Assert.True(giver.Done);
        Assert.True(F.fuel < f0 - 0.3f);
    }

    [Fact]
    public void Job29_WeakFlameIsToldAndLettingGoResets()
    {
        At(1, 376, 65.7f);
        var giver = Near<GiveFlame>(376, 66.8f);
        F.fuel = 0.25f;
        // At 0.25 fuel, holding E shows the weak-flame message and progress stays 0.
        Keys(5, "e");
        Assert.True(Shows("Слишком слабое пламя"));
        Assert.Equal(0, giver.Progress);
        F.fuel = 0.8f;
        Keys(30, "e");
        Assert.True(giver.Progress > 0.4f);
        // Keys releases every key at the end, so one frame without E must reset progress from
        // above 0.4 back to 0.
        Frames(1);
        Assert.Equal(0, giver.Progress);
    }

    [Fact]
    public void Job30_Boiler()
    {
        At(1, 376, 65.7f);
        var boiler = Near<Boiler>(376, 66.8f);
        // Seventy frames of E cover the full handover (30 + 40 in Job29_GiveFlame), and one more
        // frame lets the boiler light.
        Keys(70, "e");
        Frames(1);
        Assert.True(boiler.Lit && Heard("BoilerIgnite"));
        // Lighting removes the first ice, disables every entry in drips, sets every pipe color to
        // (0.9, 0.4, 0.12) and enables the glow.
        Assert.False(boiler.ice[0]);
        Assert.All(boiler.drips, d => Assert.False(d.enabled));
        Assert.All(boiler.pipes, p => Assert.Equal(new Color(0.9f, 0.4f, 0.12f), p.material.color));
        Assert.True(boiler.glow.enabled);
    }

    [Fact]
    public void Job31_Finale()
    {
        At(3, 411, 13.7f);
        var fire = Near<Bonfire>(411, 13.6f);
        // Handing over at the bonfire kills the flame and enters Finale. Within 60 frames the fade
        // passes 0.5 and the music drops below 0.1.
        Keys(70, "e");
        Assert.True(F.Dead);
        Assert.Equal(GameManager.State.Finale, Gm.state);
        Frames(60);
        Assert.True(Gm.fade > 0.5f);
        Assert.True(Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).First(s => s.name == "Music").volume < 0.1f);
        Frames(120);
        Assert.True(fire.Lit && fire.bigFlame.activeSelf && Heard("BonfireIgnite"));
        // The flame returns by frame 320, in the story state. Four Enters, each 30 frames apart,
        // advance the lines to the last one.
        Frames(140);
        Assert.False(F.Dead);
        Assert.Equal(GameManager.State.Story, Gm.state);
        Assert.True(Shows("Большой костёр горит."));
        for (int i = 0; i < 4; i++) { Frames(30); Keys(1, "enter"); }
        Frames(30);
        Assert.True(Shows("Не дай погаснуть"));
    }

    [Fact]
    public void Job32_Goal()
    {
        // Reaching (415, 25.6) in zone 2 wins on the first frame. The end label appears one frame
        // later.
        At(2, 415, 25.6f);
        Frames(1);
        Assert.Equal(GameManager.State.Win, Gm.state);
        Frames(1);
        Assert.True(Shows("Продолжение следует"));
    }
}
