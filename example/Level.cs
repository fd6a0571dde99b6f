/*
 * Builds the scene in code and wires its pieces together by field: Build makes an inactive Prefabs
 * holder, the player flame, a Game object with GameManager and GameAudio, and a camera following
 * the flame, then lays out the three zones. Each zone builder walks left to right, joining floor
 * boxes with pits, bridges, ice and vents. It does so through small factories that each create one
 * GameObject and return it or its component for further setup. prefabs must be set before any zone
 * runs, since the drip and bubble templates are parented under it.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scene, built in code as the engine would load it: three zones, each about 420 wide from x = 0
/// (the house, floor 81.3 and 65.3 from x = 220; the basement, floor 25.2; the forest, floor 3.3),
/// with every piece near the spot where GameManager's hint list speaks of it.
/// </summary>
public static class Level
{
    public const float House = 81.3f, Lower = 65.3f, Basement = 25.2f, Forest = 3.3f;
    static Transform prefabs;

    public static void Build()
    {
        // Switched off at once, so the templates later parented here are inactive in the hierarchy
        // and stay out of play.
        prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        var flame = Flame(new Vector3(2, House + 0.4f, 0));

        var game = new GameObject("Game");
        var gm = game.AddComponent<GameManager>();
        gm.player = flame;
        gm.zoneStart = new[] { new Vector3(2, House + 0.4f), new Vector3(2, Basement + 0.4f), new Vector3(2, Forest + 0.4f) };
        // Rects are x, y, width, height: 60..100 holds both house floors (81.3 and 65.3), 20..60
        // holds the basement floor 25.2 and its shafts, and -3..17 holds the forest floor 3.3 and
        // the hilltop at 13.3.
        gm.mapRects = new[] { new Rect(0, 60, 420, 40), new Rect(0, 20, 420, 40), new Rect(0, -3, 420, 20) };
        var audio = game.AddComponent<GameAudio>();
        var spatial = new[] { Snd.Candle, Snd.Cobweb, Snd.CurtainFlap, Snd.DripLandWater, Snd.DropHit, Snd.DropWater, Snd.FallLog, Snd.FallShelf,
            Snd.FallWardrobe, Snd.FanStop, Snd.Hatch, Snd.IceDrip, Snd.IceMelt, Snd.IceRefreeze, Snd.Methane, Snd.Pickup, Snd.Raft, Snd.RopeBurn,
            Snd.WindGust, Snd.WindWarning, Snd.BoilerIgnite };
        var quick = new[] { Snd.IceDrip, Snd.DripLandWater, Snd.DropWater, Snd.DropHit, Snd.RopeBurn, Snd.Raft };
        // Enum.GetValues lists Snd by value, so slot i belongs to the sound whose value is i. Each
        // slot has one 0.5 s clip named after its sound. The spatial flag and a 0.08 minGap are
        // set only for the sounds in those two lists.
        audio.slots = Enum.GetValues<Snd>().Select(s => new GameAudio.Slot {
            clips = new[] { Clip(s.ToString(), 0.5f) }, spatial = spatial.Contains(s), minGap = quick.Contains(s) ? 0.08f : 0 }).ToArray();
        audio.musicClip = Clip("Music", 120);

        var cam = new GameObject("Camera");
        cam.AddComponent<Camera>();
        var follow = cam.AddComponent<CamFollow>();
        follow.target = flame; follow.minX = 8; follow.maxX = 412;

        HouseZone(); BasementZone(); ForestZone();
    }

    /// <summary>
    /// Mono at 44100 Hz, not streamed: 0.5 s gives 22050 samples and 120 s gives 5292000. No sample
    /// data is set here.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// FlamePlayer and Flame share the root object. The light, the two particle systems and Visual,
    /// with its renderer and three glows, are children wired into Flame or IgniVisual by field.
    /// </summary>
    static FlamePlayer Flame(Vector3 at)
    {
        var go = new GameObject("Flame");
        go.transform.position = at;
        var player = go.AddComponent<FlamePlayer>();
        var flame = player.flame = go.AddComponent<Flame>();
        flame.flameLight = Child(go.transform, "FlameLight").AddComponent<Light>();
        flame.sparks = Child(go.transform, "Sparks").AddComponent<ParticleSystem>();
        flame.steam = Child(go.transform, "Steam").AddComponent<ParticleSystem>();
        var vis = Child(go.transform, "Visual");
        flame.visual = vis.transform;
        var look = vis.AddComponent<IgniVisual>();
        look.player = player;
        look.body = vis.AddComponent<SpriteRenderer>();
        vis.AddComponent<Billboard>();
        vis.AddComponent<FaceFlip>().player = player;
        look.glows = new[] { "Glow1", "Glow2", "Glow3" }.Select(n => { var g = Child(vis.transform, n); g.AddComponent<SpriteRenderer>(); return g.transform; }).ToArray();
        look.idle = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), Vector2.zero);
        look.run = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), Vector2.zero);
        return player;
    }

    static GameObject Child(Transform parent, string name, Vector3 local = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = local;
        return go;
    }

    /// A solid box from x0 to x1 and y0 to y1, 3 deep.
    static GameObject Box(string name, float x0, float x1, float y0, float y1, Transform parent = null)
    {
        // A unit cube scaled to the box: Box("Floor", -1, 199, 80, 81.3) gets centre (99, 80.65)
        // and scale (200, 1.3, 3). The position is set in world space after parenting.
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = name;
        if (parent) go.transform.SetParent(parent, false);
        go.transform.position = new Vector3((x0 + x1) / 2, (y0 + y1) / 2, 0);
        go.transform.localScale = new Vector3(x1 - x0, y1 - y0, 3);
        return go;
    }

    /// An object the flame passes through, with this component, box size and no collider.
    static T Piece<T>(string name, float x, float y, float sx = 1, float sy = 1, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0);
        go.transform.localScale = new Vector3(sx, sy, 1);
        return go.AddComponent<T>();
    }

    static void Candle(float x, float floor)
    {
        var c = Piece<Candle>("Candle", x, floor);
        c.lightSrc = Child(c.transform, "Light", Vector3.up * 0.6f).AddComponent<Light>();
        c.lightSrc.intensity = 3;
        c.flameVis = Child(c.transform, "CandleFlame", Vector3.up * 0.5f);
    }

    static Paper Paper(float x, float y) => Piece<Paper>("Paper", x, y, 0.4f, 0.4f);

    static Rope Rope(string id, float x, float y, bool trigger = true)
    {
        var rope = Piece<Rope>("Rope", x, y, 0.1f, 1);
        rope.gameObject.AddComponent<MeshRenderer>();
        rope.id = id; rope.trigger = trigger;
        return rope;
    }

    /// Pieces that fall to fill the span x0..x1 with their top at y.
    static void Bridge(string id, Bridge.Kind kind, float x0, float x1, float y)
    {
        // The child box reaches half a unit past each end of the span and 0.6 below y: the
        // wardrobe span 199..205 gives 198.5..205.5, which overlaps both floors.
        var b = new GameObject(kind + "Bridge").AddComponent<Bridge>();
        b.id = id; b.kind = kind;
        Box(kind.ToString(), x0 - 0.5f, x1 + 0.5f, y - 0.6f, y, b.transform);
    }

    /// <summary>
    /// The 0.15-square Drop template is built under the inactive prefabs holder and handed over as
    /// dropPrefab.
    /// </summary>
    static DripSpawner Drips(float x, float y, float interval, float cost, float halfWidth = 0)
    {
        var d = new GameObject("Drips").AddComponent<DripSpawner>();
        d.transform.position = new Vector3(x, y, 0);
        d.interval = interval; d.cost = cost; d.halfWidth = halfWidth;
        var drop = Piece<Drop>("Drop", 0, 0, 0.15f, 0.15f, prefabs);
        d.dropPrefab = drop.gameObject;
        return d;
    }

    /// <summary>
    /// A curtain fan gets Curtain, CurtainRest and CurtainWind children, with CurtainWind switched
    /// off; a plain fan gets burn 0.15 instead. Either way a 1.2-wide, 1-tall box is placed at
    /// hideX, e.g. 43.4..44.6 for the forest fan.
    /// </summary>
    static Fan Fan(float x, float floor, bool curtain, float hideX)
    {
        var f = Piece<Fan>(curtain ? "WindowFan" : "WindFan", x, floor + 0.5f);
        f.blades = Child(f.transform, "Blades").transform;
        if (curtain)
        {
            f.curtain = Child(f.transform, "Curtain", new Vector3(-0.6f, 1, 0)).transform;
            f.curtainRest = Child(f.transform, "CurtainRest");
            f.curtainWind = Child(f.transform, "CurtainWind");
            f.curtainWind.SetActive(false);
        }
        else f.burn = 0.15f;
        Box(curtain ? "Furniture" : "Stump", hideX - 0.6f, hideX + 0.6f, floor, floor + 1);
        return f;
    }

    static Ice Ice(float x, float y, float sx, float sy, bool thin = false, bool refreeze = false)
    {
        // Centred on (x, y): Ice(62, 3.05, 6, 0.5, thin) spans 59..65 by 2.8..3.3. That is the
        // forest pit's width, with the ice's top flush with the floor.
        var go = Box(thin ? "ThinIce" : "Ice", x - sx / 2, x + sx / 2, y - sy / 2, y + sy / 2);
        var ice = go.AddComponent<Ice>();
        ice.thin = thin; ice.refreeze = refreeze;
        return ice;
    }

    static void Pit(float x0, float x1, float y, bool water)
    {
        // 2 tall and centred at y: Pit(199, 205, y - 4) spans y - 5..y - 3, and the water pits at
        // y - 1.5 span y - 2.5..y - 0.5.
        Piece<Pit>(water ? "Water" : "Pit", (x0 + x1) / 2, y, x1 - x0, 2).water = water;
    }

    static GiveFlame Giver(GameObject host, float cost, bool all)
    {
        // GiveFlame is looked up, not added, so the host must already carry one.
        var g = host.GetComponent<GiveFlame>();
        g.cost = cost; g.all = all;
        return g;
    }

    static void HouseZone()
    {
        float y = House, fy = House + 0.3f;
        Box("Wall", -1, 0, y, y + 20);
        Box("Floor", -1, 199, y - 1.3f, y);
        Candle(10, y); Candle(60, y);
        Paper(25, fy).legendary = true;
        Paper(50, fy + 0.2f).gameObject.AddComponent<Bob>();
        Fan(46, y, true, 40);
        Fan(176, y, true, 170);
        Drips(84, y + 4, 1.5f, 0.18f);
        Piece<Puddle>("Puddle", 86, y);
        Piece<Cobweb>("Cobweb", 98, fy + 0.2f, 0.6f, 1);
        Piece<ColdZone>("Fridge", 118, y + 2, 10, 6);
        Box("Doorway", 139.5f, 140.5f, y + 2, y + 8);
        Ice(140, y + 1, 1, 2);
        // яма под шкафом
        Pit(199, 205, y - 4, false);
        Rope("wardrobe", 202, y + 4);
        // In an expression inside Level, the name Bridge finds the Bridge method, so global:: is
        // needed to reach the Bridge type and its Kind enum. The shelf and log bridges do the
        // same.
        Bridge("wardrobe", global::Bridge.Kind.Wardrobe, 199, 205, y);
        Box("Floor", 205, 220, y - 1.3f, y);
        y = Lower;
        Box("Floor", 220, 281, y - 1.3f, y);
        Piece<Checkpoint>("Checkpoint", 225, y + 2, 2, 4).point = new Vector3(225, y + 0.4f);
        Pit(281, 287, y - 3, false);
        Rope("shelf", 284, y + 2.5f);
        Bridge("shelf", global::Bridge.Kind.Shelf, 281, 287, y);
        Box("Floor", 287, 405, y - 1.3f, y);
        var b = Piece<Boiler>("Boiler", 376, y + 1.5f, 3, 3);
        Giver(b.gameObject, 0.3f, false);
        b.ice = new[] { Ice(388, y + 1, 1, 2) };
        b.ice[0].heatOnly = true;
        b.drips = new[] { Drips(382, y + 5, 1.3f, 0.18f), Drips(385, y + 5, 1.7f, 0.18f) };
        b.pipes = new[] { Piece<MeshRenderer>("Pipe", 373, y + 3), Piece<MeshRenderer>("Pipe", 379, y + 3) };
        b.glow = Child(b.transform, "Glow").AddComponent<Light>();
        b.glow.enabled = false;
        // The lid box 405..415 fills the gap between the floor ending at 405 and the one starting
        // at 415. Its rope is placed at 403.
        var hatch = new GameObject("Hatch").AddComponent<Hatch>();
        hatch.id = "hatch";
        hatch.transform.position = new Vector3(410, y);
        Box("Lid", 405, 415, y - 0.5f, y, hatch.transform);
        Rope("hatch", 403, y + 0.6f);
        Box("Floor", 415, 421, y - 1.3f, y);
        Box("Wall", 420, 421, y, y + 30);
    }

    static void BasementZone()
    {
        float y = Basement, fy = Basement + 0.3f;
        Box("Wall", -1, 0, y, y + 30);
        Box("Floor", -1, 8, y - 1.3f, y);
        // Three 1.5-wide ledges stand in the 8..24 water. The candles stand at the middles of the
        // first and third ledges, 11.75 and 20.75.
        Pit(8, 24, y - 1.5f, true);
        Box("Ledge", 11, 12.5f, y - 1.3f, y); Box("Ledge", 15.5f, 17, y - 1.3f, y); Box("Ledge", 20, 21.5f, y - 1.3f, y);
        Candle(11.75f, y); Candle(20.75f, y);
        Box("Floor", 24, 32, y - 1.3f, y);
        Pit(32, 50, y - 1.5f, true);
        Stream(32, 50, 1);
        Box("Floor", 50, 118, y - 1.3f, y);
        Paper(70, fy);
        var vent = Piece<MethaneVent>("MethaneVent", 85, y);
        vent.bubblePrefab = Piece<Methane>("Bubble", 0, 0, 0.5f, 0.5f, prefabs).gameObject;
        Pit(118, 130, y - 1.5f, true);
        Stream(118, 130, -1);
        Box("Floor", 130, 421, y - 1.3f, y);
        // Centre y + 4 and height 8 make this vent span y..y + 8, and its ledge, starting at x
        // 137, is at y + 7, inside that height. The next vent spans y..y + 9 with its ledge at y +
        // 7.8.
        Piece<Vent>("Vent", 135, y + 4, 2, 8);
        Box("Ledge", 137, 146, y + 7, y + 7.5f);
        Piece<Vent>("Vent", 244, y + 4.5f, 2, 9);
        Box("Ledge", 246, 253, y + 7.8f, y + 8.3f);
        // шахта с вентилятором: поток до лопастей и ремень сбоку
        Piece<Vent>("Vent", 276, y + 11, 2, 22);
        // The shaft vent just above spans 25.2..47.2 in height (centre y + 11, height 22). The fan
        // is placed at absolute y 44.5, near its top.
        var fan = Piece<ShaftFan>("ShaftFan", 274, 44.5f);
        fan.radius = 2; fan.omega = 2.2f;
        fan.blades = new[] { Child(fan.transform, "Blade").transform, Child(fan.transform, "Blade").transform };
        Rope("", 276.9f, 41, false);
        Rope("fanbelt", 277.7f, 41.6f);
        // решётка поперёк потока: щель только для фитилька
        Piece<Vent>("Vent", 307, y + 6, 2, 12);
        // The bars at 36.9..37.1 cross the vent column at x 306..308, which rises to 37.2, leaving
        // a 0.5 gap from 306.75 to 307.25.
        Box("Grate", 306, 306.75f, 36.9f, 37.1f); Box("Grate", 307.25f, 308, 36.9f, 37.1f);
        Piece<Goal>("Goal", 415, fy);
        Box("Wall", 420, 421, y, y + 30);
    }

    static void Stream(float xa, float xb, float dir)
    {
        var s = new GameObject("RaftStream").AddComponent<RaftStream>();
        s.xa = xa; s.xb = xb; s.top = Basement; s.dir = dir;
        // new Material copies the loaded asset, so the white texture is set on this stream's copy
        // only.
        s.raftMat = new Material(Resources.Load<Material>("SparkAdd")) { mainTexture = Texture2D.whiteTexture };
    }

    static void ForestZone()
    {
        float y = Forest;
        Box("Wall", -1, 0, y, y + 14);
        // Centre (210, 8) and size 420 by 12 cover x 0..420 and y 2..14.
        Piece<ColdZone>("Cold", 210, 8, 420, 12);
        var snow = Drips(210, 15, 0.25f, 0.04f, 200);
        snow.gameObject.name = "Snow";
        Box("Floor", -1, 59, y - 1.3f, y);
        Fan(52, y, false, 44);
        Box("Stump", 35.4f, 36.6f, y, y + 1);
        Ice(57, y + 1, 1, 2);
        Pit(59, 65, y - 4, false);
        Ice(62, y - 0.25f, 6, 0.5f, thin: true);
        Box("Floor", 65, 113, y - 1.3f, y);
        Pit(113, 119, y - 4, false);
        Rope("log", 111, y + 1.2f);
        Bridge("log", global::Bridge.Kind.Log, 113, 119, y);
        Box("Floor", 119, 147, y - 1.3f, y);
        Pit(147, 153, y - 4, false);
        Ice(150, y - 0.25f, 6, 0.5f, thin: true, refreeze: true);
        Box("Floor", 153, 421, y - 1.3f, y);
        // подъём
        for (int i = 0; i < 4; i++) Box("Step", 350 + 5 * i, 354 + 5 * i, y, y + 2 + 2 * i);
        // The steps above climb by 2 each, from 350..354 at y + 2 up to 365..369 at 11.3. The hill
        // from 370 then rises 2 more, to 13.3.
        Box("Hill", 370, 421, y, 13.3f);
        // Placed 0.3 above the hilltop, like the papers over their floors. The big flame starts
        // inactive and the glow starts disabled.
        var fire = Piece<Bonfire>("Bonfire", 411, 13.6f);
        Giver(fire.gameObject, 0, true);
        fire.bigFlame = Child(fire.transform, "BigFlame");
        fire.bigFlame.SetActive(false);
        fire.snow = Child(fire.transform, "Snow");
        fire.glow = Child(fire.transform, "Glow").AddComponent<Light>();
        fire.glow.enabled = false;
        fire.runes = new Renderer[] { Piece<MeshRenderer>("Rune", 405, 14.5f), Piece<MeshRenderer>("Rune", 417, 14.5f) };
        Box("Wall", 420, 421, y, 30);
    }
}
