using System.Collections.Generic;
using UnityEngine;

public class GameAudio : MonoBehaviour
{
    public static GameAudio I;
    public static float MusicMul = 1f, SfxMul = 1f;
    public float sfxVolume = 1, ambVolume = .5f, fireVolume = 1;
    public AudioClip musicClip;
    public const float MusicMenu = .6f, MusicGame = .18f;
    public const float MinDist = 3f, MaxDist = 18f;

    [System.Serializable] public class Slot
    {
        public AudioClip[] clips;
        public float volume = 1;
        /// Throttle: at most one per this many seconds.
        public float minGap;
        /// Positional. Silent out of range and in another zone.
        public bool spatial;
    }
    public Slot[] slots;

    const int Pool = 8;
    readonly AudioSource[] pool = new AudioSource[Pool];
    readonly float[] startT = new float[Pool];
    /// <summary>
    /// Both arrays are indexed by (int)Snd, so Snd values must stay within 0 to count-1.
    /// </summary>
    readonly float[] lastT = new float[System.Enum.GetValues(typeof(Snd)).Length];
    readonly int[] counts = new int[System.Enum.GetValues(typeof(Snd)).Length];
    AudioSource crackle, hiss, give, music, ui;
    bool crackleOn, hissOn, giveWant;
    object giveOwner;
    // Ambient crossfades between two sources.
    readonly AudioSource[] amb = new AudioSource[2];
    int cur;
    float silence;
    bool fireBack;

    void Awake()
    {
        I = this;
        MusicMul = PlayerPrefs.GetFloat("vol_music", 1);
        SfxMul = PlayerPrefs.GetFloat("vol_sfx", 1);
        for (int i = 0; i < Pool; i++) pool[i] = MakeSource("Sfx" + i, false);
        crackle = MakeSource("Crackle", true);
        hiss = MakeSource("Hiss", true);
        give = MakeSource("GiveFlame", false);
        amb[0] = MakeSource("AmbA", true);
        amb[1] = MakeSource("AmbB", true);
        music = MakeSource("Music", true);
        ui = MakeSource("Ui", false);
        // These two keep sounding while AudioListener.pause is set, so pause-menu clicks and music
        // stay audible.
        music.ignoreListenerPause = ui.ignoreListenerPause = true;
        music.clip = musicClip;
        if (musicClip) music.Play();
        crackle.clip = Clip(Snd.CrackleLoop);
        hiss.clip = Clip(Snd.HissLoop);
        give.clip = Clip(Snd.BoilerGive);
    }
    void OnDestroy() { if (I == this) I = null; }

    AudioSource MakeSource(string n, bool loop)
    {
        GameObject go = new GameObject(n);
        go.transform.SetParent(transform, false);
        AudioSource s = go.AddComponent<AudioSource>();
        s.playOnAwake = false; s.loop = loop;
        s.volume = 0; s.spatialBlend = 0;
        s.rolloffMode = AudioRolloffMode.Linear;
        s.minDistance = MinDist; s.maxDistance = MaxDist;
        return s;
    }
    /// <summary>
    /// A slots array shorter than the enum yields null, and callers then skip the sound.
    /// </summary>
    Slot SlotOf(Snd id) => slots != null && (int)id < slots.Length ? slots[(int)id] : null;
    AudioClip Clip(Snd id) { Slot s = SlotOf(id); return s != null && s.clips != null && s.clips.Length > 0 ? s.clips[0] : null; }

    /// Fire-and-forget. No-op without the singleton, the slot, or its clips.
    public static void Play(Snd id, Vector3 pos = default, float pitch = 1) { if (I) I.PlayAt(id, pos, pitch); }

    /// Saves the music or effects volume to the prefs.
    public static void SetVolume(bool musicVol, float v)
    {
        v = Mathf.Clamp01(v);
        if (musicVol) MusicMul = v; else SfxMul = v;
        PlayerPrefs.SetFloat(musicVol ? "vol_music" : "vol_sfx", v);
    }

    /// One-shot UI click on the dedicated ui source.
    public static void Ui(Snd id)
    {
        GameAudio a = I;
        AudioClip c = a ? a.Clip(id) : null;
        if (c) a.ui.PlayOneShot(c, a.Vol(id) * SfxMul);
    }

    /// Menu level outside play and while paused, game level in play. The
    /// finale fades the music with the silence factor until the fire is back.
    void MusicUpdate(GameManager gm)
    {
        if (!music.clip) return;
        var st = gm.state;
        float want = st == GameManager.State.Win || st == GameManager.State.Title ||
                     st == GameManager.State.Story || gm.paused
            ? MusicMenu
            : st == GameManager.State.Finale
                ? (fireBack ? MusicMenu : MusicGame * (1f - silence))
                : MusicGame;
        // Unscaled time keeps the fade moving while the game is paused. A step of MusicMenu/1.5
        // per second means a full 0 to 0.6 swing takes 1.5 seconds.
        music.volume = Mathf.MoveTowards(music.volume, want * MusicMul, Time.unscaledDeltaTime * MusicMenu / 1.5f);
        if (!music.isPlaying) music.Play();
    }

    /// Hold-to-give. Start on press, one clip for the whole hold, stop on
    /// release or when the flame dies. Ownership prevents multi-flame double
    /// start / early stop.
    public static void Hold(object owner, bool on)
    {
        GameAudio a = I;
        if (!a) return;
        if (on)
        {
            // A repeated press by the current owner is ignored. A different owner takes over and
            // restarts the clip from its start.
            if (a.giveOwner == owner && a.giveWant) return;
            a.giveOwner = owner; a.giveWant = true;
            a.counts[(int)Snd.BoilerGive]++;
            // Restarting from zero lets Update fade the clip in at 8 per second rather than pop.
            a.give.volume = 0;
            if (a.give.clip) a.give.Play();
        }
        else if (a.giveOwner == owner) a.giveWant = false;
    }

    /// Finale: ambience and music cut by this factor (1 = silence); FireBack
    /// brings the fire sounds and the menu-level music back.
    public static void Silence(float k) { if (I) I.silence = k; }
    public static void FireBack() { if (I) I.fireBack = true; }

    /// Long-running loop parented to a world object you already have. Silent
    /// out of range and in another zone. Returns the source for StopLoop.
    public static AudioSource LoopAt(GameObject host, Snd id, Vector3 size = default)
    {
        GameAudio a = I; Slot s = a ? a.SlotOf(id) : null;
        if (s == null || s.clips == null || s.clips.Length == 0) return null;
        AudioSource src = a.MakeSource("Loop_" + id, true);
        src.transform.SetParent(host.transform, false);
        src.clip = s.clips[0]; src.spatialBlend = 1;
        a.loops.Add(new Loop { src = src, vol = s.volume, size = size });
        return src;
    }
    public static void StopLoop(AudioSource s)
    {
        if (!I || !s) return;
        foreach (Loop l in I.loops) if (l.src == s) l.stopping = true;
    }

    readonly List<Loop> loops = new List<Loop>();
    class Loop
    {
        public AudioSource src;
        public float vol;
        public Vector3 size;       // bounds for the closest-point move
        public bool stopping;
    }

    Vector3 Listener => Flame.I ? Flame.I.transform.position : Vector3.zero;

    void PlayAt(Snd id, Vector3 pos, float pitch)
    {
        Slot s = SlotOf(id);
        if (s == null || s.clips == null || s.clips.Length == 0) return;
        if (s.minGap > 0 && Time.time < lastT[(int)id] + s.minGap) return;
        if (s.spatial)
        {
            // Range is measured in the XY plane only, because z is dropped.
            if (((Vector2)pos - (Vector2)Listener).magnitude > MaxDist || OtherZone(pos)) return;
        }
        lastT[(int)id] = Time.time;
        counts[(int)id]++;
        int j = 0;
        // Voice stealing: first take the source that started longest ago, but the next loop
        // overrides that with any idle source, so a playing sound is cut only when all 8 are busy.
        for (int i = 1; i < Pool; i++) if (startT[i] < startT[j]) j = i;
        for (int i = 0; i < Pool; i++) if (!pool[i].isPlaying) { j = i; break; }
        AudioSource src = pool[j];
        startT[j] = Time.time;
        src.Stop();
        src.clip = s.clips[s.clips.Length == 1 ? 0 : Random.Range(0, s.clips.Length)];
        src.volume = s.volume * sfxVolume * SfxMul;
        // Throttled sounds get a pitch jitter of plus or minus 5% so repeats sound less identical.
        src.pitch = pitch * (s.minGap > 0 ? Random.Range(.95f, 1.05f) : 1f);
        src.spatialBlend = s.spatial ? 1 : 0;
        src.transform.position = s.spatial ? new Vector3(pos.x, pos.y, 0) : Listener;
        src.Play();
    }

    // ------------------------------------------------------------------
    // Zones. The ambient bed picks its clip by the player's zone;
    // zone 0 (between buildings) keeps the last zone's ambience.
    // ------------------------------------------------------------------
    public int Zone { get; private set; }
    int ZoneAt(GameManager gm)
    {
        int z = gm.ZoneOf(gm.player.transform.position);
        // Zone 0 keeps the previous zone, so Zone itself is 0 only until a real zone is entered.
        return z == 0 ? Zone : z;
    }
    /// Positional one-shots and loops: silent across a zone boundary.
    bool OtherZone(Vector3 pos)
    {
        GameManager gm = GameManager.I;
        int z = gm ? gm.ZoneOf(pos) : 0;
        // Zone 0 on either side, or no GameManager, never counts as another zone.
        return z != 0 && Zone != 0 && z != Zone;
    }
    (AudioClip clip, float vol) AmbFor(int z)
    {
        // Zone 3 maps to forest and 4 to outer. Any other zone below 5, including 0, maps to
        // lobby, and 5 and up map to the wind bed.
        Snd id = z switch { 3 => Snd.AmbForest, 4 => Snd.AmbOuter, _ when z < 5 => Snd.AmbLobby, _ => Snd.WindBed };
        Slot s = SlotOf(id);
        // Zone 2 plays its ambience at half volume.
        return (Clip(id), (s?.volume ?? 1f) * (z == 2 ? 0.5f : 1));
    }
    void Update()
    {
        GameManager gm = GameManager.I;
        Flame fl = Flame.I;
        if (gm) MusicUpdate(gm);
        if (!gm || !fl || !gm.player) return;
        float dt = Time.deltaTime;
        bool playing = gm.state != GameManager.State.Title;

        Zone = ZoneAt(gm);
        var (wantClip, wantVol) = AmbFor(Zone);
        // Crossfade: start the other source on the fresh clip, ease both volumes.
        if (amb[cur].clip != wantClip)
        {
            // The incoming source is reset to silence. Switching back quickly reuses the source
            // that is still fading and cuts its tail.
            cur ^= 1;
            AudioSource now = amb[cur];
            now.clip = wantClip;
            now.volume = 0;
            if (wantClip) now.Play();
        }
        for (int i = 0; i < 2; i++)
        {
            float want = i == cur && amb[i].clip ? wantVol * ambVolume * SfxMul * (playing ? 1 : 0) * (1f - silence) : 0;
            // Fades at 1 per second, or twice that while silence is active.
            amb[i].volume = Mathf.MoveTowards(amb[i].volume, want, dt * (silence > 0 ? 2 : 1));
            if (i != cur && amb[i].volume <= 0 && amb[i].isPlaying) amb[i].Stop();
        }

        bool alive = playing && !fl.Dead;
        // After FireBack the silence factor no longer reduces the fire loops.
        float fv = fireVolume * SfxMul * (1f - (fireBack ? 0 : silence));
        // Mathf.Lerp clamps size to 0..1. For example, size 0.5 gives 0.425 times the slot volume
        // times fv.
        Fire(crackle, ref crackleOn, alive, alive ? Mathf.Lerp(.25f, MusicMenu, fl.size) * Vol(Snd.CrackleLoop) * fv : 0f, 3f * dt);
        crackle.pitch = Mathf.Lerp(1.15f, .9f, fl.size);
        Fire(hiss, ref hissOn, alive && fl.fuel < .25f, alive ? fl.Weak * Vol(Snd.HissLoop) * fv : 0f, 1.5f * dt);

        // Death ends the hold whoever owns it.
        if (fl.Dead) giveWant = false;
        give.volume = Mathf.MoveTowards(give.volume, giveWant ? Vol(Snd.BoilerGive) * sfxVolume * SfxMul : 0f, 8 * dt);
        if (!giveWant && give.volume <= 0 && give.isPlaying) give.Stop();

        // Held loops: move to the closest point of the source bounds, ease
        // toward audible volume when in range and in zone; remove when stopped.
        Vector3 lp = fl.transform.position;
        // Iterate backwards because entries are removed in place.
        for (int i = loops.Count - 1; i >= 0; i--)
        {
            Loop l = loops[i];
            // A destroyed host destroys its child source, which makes the entry null.
            if (!l.src) { loops.RemoveAt(i); continue; }
            Bounds b = new Bounds(l.src.transform.parent.position, l.size);
            Vector3 p = b.ClosestPoint(lp); p.z = 0;
            l.src.transform.position = p;
            // Distance is taken to the nearest point of the bounds, so a wide source stays audible
            // along its whole extent. Zero size means the host's position.
            bool into = !l.stopping && playing && ((Vector2)p - (Vector2)lp).magnitude < MaxDist && !OtherZone(l.src.transform.parent.position);
            float want = into ? l.vol * sfxVolume * SfxMul : 0;
            l.src.volume = Mathf.MoveTowards(l.src.volume, want, dt * 2);
            if (want > 0 && !l.src.isPlaying) l.src.Play();
            else if (l.src.volume <= 0 && l.src.isPlaying) l.src.Stop();
            // Stopped loops leave the list only after fading fully out.
            if (l.stopping && l.src.volume <= 0) loops.RemoveAt(i);
        }
    }
    float Vol(Snd id) => SlotOf(id)?.volume ?? 1f;
    /// Eases a fire loop toward its target; starts it on demand and stops it
    /// once it has faded out.
    void Fire(AudioSource s, ref bool started, bool want, float target, float step)
    {
        // Without a clip the loop never starts and FireStarts is not counted.
        if (!s.clip) return;
        s.volume = Mathf.MoveTowards(s.volume, target, step);
        if (want && !started)
        {
            started = true;
            FireStarts++;
            s.Play();
        }
        else if (!want && started && s.volume <= 0)
        {
            started = false;
            s.Stop();
        }
    }

    public AudioClip AmbientClip => amb[cur].clip;
    public float AmbientVolume => amb[cur].volume;
    public float CrackleVolume => crackle.volume;
    public float HissVolume => hiss.volume;
    public int FireStarts { get; private set; }
    public int Count(Snd id) => counts[(int)id];
}
