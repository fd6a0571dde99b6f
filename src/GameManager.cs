/*
 * Runs the game as a singleton state machine (Title, Story, Play, Finale, Win). It keeps the
 * checkpoint, death count and play time, respawns the player after a death or after leaving the
 * map rectangles, and draws the HUD with IMGUI. Awake adds the GameMenu component. Start records
 * the first checkpoint and subscribes to the flame's Died event. Story screens go through Tell,
 * which stores the lines and a callback; StoryInput steps through them and then runs the callback.
 * EatInput marks the current frame as used by a menu, so Playing is false for that one frame in
 * this class and in GameMenu.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so any other Awake that runs later overwrites it.
	/// </summary>
	public static GameManager I;
	public FlamePlayer player;
	public enum State { Title, Play, Finale, Win, Story } public State state;
	/// <summary>
	/// Frame whose input is already consumed; frameCount is never -1, so no frame is blocked at
	/// first.
	/// </summary>
	int eatFrame = -1;
	/// <summary>
	/// False only for the exact frame in which EatInput ran, so a key that closed a menu or a story
	/// does not also count as play input.
	/// </summary>
	public bool Playing => state == State.Play && !paused && Time.frameCount != eatFrame;
	public bool paused;
	public void EatInput() { eatFrame = Time.frameCount; } // ввод этого кадра уже обработан меню — не игровой
	public void SetPause(bool p) { // замораживает весь мир и звук
		// With timeScale 0, Time.deltaTime is 0, so the Play timers in Update stop; EatInput keeps
		// the pause or unpause key from acting as game input.
		paused = p; Time.timeScale = p ? 0 : 1; AudioListener.pause = p; EatInput();
	}
	public int Deaths => deaths;
	public Vector3 Checkpoint => cp;
	/// <summary>
	/// deadT counts seconds since the last death, playT counts accumulated Play time, and winT
	/// counts time spent on the win screen.
	/// </summary>
	Vector3 cp; float deadT, playT, winT; int deaths;
	GUIStyle style;
	public float fade; // затемнение смены зоны
	public Vector3[] zoneStart; // точка входа в зону 1..N — старт и переход
	string[] story; int storyI; float storyT, storyDim; System.Action storyDone;
	public Rect[] mapRects; // вырезанные части квадрата, координаты из карты

	void Awake() {
		I = this;
		Time.timeScale = 1f;
		AudioListener.pause = false; // снять паузу, если прошлый запуск умер на паузе
		gameObject.AddComponent<GameMenu>();
		Application.targetFrameRate = 60;
		QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1); // всегда Высокое
	}

	void Start() {
		// The starting position is the first checkpoint; Paper.Commit runs at each checkpoint
		// change and is paired with Paper.Restore in Respawn.
		cp = player.transform.position;
		Paper.Commit();
		// Resetting deadT here makes the 1.2 s respawn delay in Update count from the moment of
		// death.
		player.flame.Died += () => { deaths++; deadT = 0f; };
	}

	public void SetCheckpoint(Vector3 p) { cp = p; Paper.Commit(); }

	// «54 мин 9 с»
	public static string FormatTime(float sec) {
		// Floors, then splits into minutes and seconds: 3249.7 gives 3249, which prints as 54 and
		// 9; 42.9 gives "42 с".
		var s = Mathf.FloorToInt(sec);
		return s >= 60 ? $"{s / 60} мин {s % 60} с" : $"{s} с";
	}

	/// <summary>
	/// n is 1-based, so zone 1 uses zoneStart[0]; returns false when the array is null or n is out
	/// of range. The checkpoint moves without Paper.Commit.
	/// </summary>
	public bool JumpToZone(int n) {
		if (zoneStart == null || n < 1 || n > zoneStart.Length) return false;
		if (state == State.Title) state = State.Play;
		cp = zoneStart[n - 1];
		player.Respawn(cp);
		player.flame.Revive(0.8f);
		return true;
	}
	/// <summary>
	/// Puts the player back at the last checkpoint with a partly revived flame and restores paper
	/// and ice objects.
	/// </summary>
	public void Respawn() {
		player.Respawn(cp);
		player.flame.Revive(0.8f);
		Paper.Restore();
		Ice.RestoreAll();
		GameAudio.Play(Snd.Respawn, default, 1f);
	}

	string winTitle = "Продолжение следует";

	/// <summary>
	/// Ignored unless Playing, so it cannot fire twice, fire while paused, or fire on a frame that
	/// was eaten.
	/// </summary>
	public void Win() {
		if (!Playing) return;
		state = State.Win; winT = 0f;
		Fx.Spark(player.transform.position, 60, 6f);
	}

	public void StartFinale() {
		if (Playing) state = State.Finale;
	}
	/// <summary>
	/// No state guard: it shows the epilogue at 0.6 dim and then switches to Win with a different
	/// title.
	/// </summary>
	public void FinishFinale() {
		Tell(Epilogue, 0.6f, () => { state = State.Win; winT = 0f; winTitle = "Не дай погаснуть"; });
	}

	/// <summary>
	/// Resets the line index and its timer; the Story state sends keyboard input to StoryInput and
	/// makes OnGUI draw the text.
	/// </summary>
	void Tell(string[] lines, float dim, System.Action done) {
		story = lines; storyI = 0; storyT = 0f; storyDim = dim; storyDone = done;
		state = State.Story;
	}

	public void StartGame() {
		Tell(Prologue, 0.93f, () => state = State.Play);
	}

	/// <summary>
	/// Presses within 0.4 s of a line appearing are ignored. Next advances one line; Esc or
	/// advancing past the last line ends the story. With 6 prologue lines and storyI at 5, ++storyI
	/// gives 6, which is not less than 6, so storyDone runs. Without a keyboard, the mouse can
	/// still advance but nothing can skip.
	/// </summary>
	void StoryInput(Keyboard k) {
		storyT += Time.unscaledDeltaTime; // пауза игры не должна замораживать экран истории
		bool next = k != null && (k.spaceKey.wasPressedThisFrame || k.enterKey.wasPressedThisFrame)
			|| (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame);
		bool skip = k != null && k.escapeKey.wasPressedThisFrame;
		if (storyT < 0.4f || (!next && !skip)) return; // защита от случайного двойного нажатия
		if (!skip && ++storyI < story.Length) { storyT = 0f; return; }
		story = null; storyDone();
		EatInput(); // иначе Esc пропускает историю *и* включает паузу
	}

	/// <summary>
	/// With no rectangles, every point counts as inside. Otherwise each rectangle gets a 1-unit
	/// margin: a rectangle spanning x 0..10 accepts x = 10.9 but not x = 11.
	/// </summary>
	public bool InMap(Vector2 p) {
		if (mapRects == null || mapRects.Length == 0) return true;
		foreach (var r in mapRects) if (p.x > r.xMin - 1 && p.x < r.xMax + 1 && p.y > r.yMin - 1 && p.y < r.yMax + 1) return true;
		return false;
	}

	// к какой зоне принадлежит точка (номер в mapRects с 1), 0 — за картой
	public int ZoneOf(Vector2 p) {
		if (mapRects != null)
			for (int i = 0; i < mapRects.Length; i++) if (mapRects[i].Contains(p)) return i + 1;
		return 0;
	}
	/// <summary>
	/// Keeps the last nonzero zone, so stepping outside every rectangle does not reset it.
	/// </summary>
	public int Zone { get; private set; }
	// частицы чужих зон выключаются, чтобы не попадать в кадр по швам;
	// эмиттеры на самом игроке не трогаем
	void CullZoneFx() {
		// Scans the whole scene, which Update does only when the zone changes. Renderers outside
		// every rectangle (zone 0) stay enabled.
		foreach (var pr in Object.FindObjectsByType<ParticleSystemRenderer>(FindObjectsSortMode.None))
			if (!pr.transform.IsChildOf(player.transform)) {
				int z = ZoneOf(pr.transform.position);
				pr.enabled = z == 0 || z == Zone;
			}
	}

	float outT;

	void Update() {
		int z = ZoneOf(player.transform.position);
		// Culling runs only on entering a different nonzero zone.
		if (z != 0 && z != Zone) { Zone = z; CullZoneFx(); }
		if (state == State.Play && !player.flame.Dead) { // вне карты: костёр гаснет
			// Any frame back inside resets the timer, so the flame dies only after more than 0.2 s
			// continuously outside.
			outT = InMap(player.transform.position) ? 0f : outT + Time.deltaTime;
			if (outT > 0.2f) { outT = 0f; player.flame.Kill(Snd.Death); }
		}
		var k = Keyboard.current;
		if (state == State.Story) StoryInput(k);
		// R restarts in any state. Enter restarts only on the win screen, and not in an eaten
		// frame. When the Enter that ends the epilogue sets Win through storyDone, StoryInput has
		// already called EatInput earlier in this Update, so the same press does not restart.
		if (k != null && (k.rKey.wasPressedThisFrame || (state == State.Win && Time.frameCount != eatFrame && k.enterKey.wasPressedThisFrame))) {
			// рестарт — перезагрузка сцены
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
		// Uses scaled time, so pauses, stories and the finale are not counted in the final time.
		if (state == State.Play) playT += Time.deltaTime;
		if (state == State.Win) winT += Time.deltaTime;
		// While dead in Play, respawn happens 1.2 s after the Died handler reset deadT.
		if (state == State.Play && player.flame.Dead) {
			deadT += Time.deltaTime;
			if (deadT > 1.2f) Respawn();
		}
	}

	static Font uiFont;
	/// <summary>
	/// Loads once and then caches; Unity's bool conversion treats a destroyed or missing font as
	/// false, so the load is tried again.
	/// </summary>
	public static Font UiFont => uiFont ? uiFont : uiFont = Resources.Load<Font>("UIFont");
	void OnGUI() {
		GUI.skin.font = UiFont;
		// The style is built lazily here because GUI.skin can only be used inside OnGUI.
		if (style == null) style = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, fontStyle = FontStyle.Bold };
		style.fontSize = Screen.height / 28;
		style.normal.textColor = new Color(1, .82f, .58f); // тёплый свет
		var r = new Rect(0, 0, Screen.width, Screen.height);
		if (state == State.Title) return; // у меню свой экран
		// The fade is drawn before the state checks below, so it covers the Finale, Story, Win and
		// Play screens.
		if (fade > 0) { GUI.color = new Color(0, 0, 0, fade); GUI.DrawTexture(r, Texture2D.whiteTexture); GUI.color = Color.white; }
		if (state == State.Finale) return; // в финале — только затемнение
		// Text alpha is storyT × 1.5, reaching full opacity after about 0.67 s. Width is the
		// smaller of 80% of the width and 1.4 × the height: at 1920×1080, min(1536, 1512) = 1512.
		if (state == State.Story && story != null) { // текст проявляется с начала каждой строки
			GUI.color = new Color(0, 0, 0, storyDim); GUI.DrawTexture(r, Texture2D.whiteTexture);
			style.wordWrap = true; style.fontSize = Screen.height / 24;
			GUI.color = new Color(1, 1, 1, Mathf.Clamp01(storyT * 1.5f));
			float w = Mathf.Min(Screen.width * 0.8f, Screen.height * 1.4f);
			GUI.Label(new Rect((Screen.width - w) / 2, Screen.height * 0.3f, w, Screen.height * 0.35f), story[storyI], style);
			GUI.color = new Color(1, 1, 1, 0.5f); style.fontSize = Screen.height / 40;
			GUI.Label(new Rect(0, Screen.height * 0.85f, Screen.width, 40), "Пробел — дальше · Esc — пропустить", style);
			GUI.color = Color.white; style.wordWrap = false;
			return;
		}
		if (state == State.Win) {
			style.fontSize = Screen.height / 9;
			GUI.Label(new Rect(0, Screen.height * 0.25f, Screen.width, 100), winTitle, style);
			style.fontSize = Screen.height / 26;
			GUI.Label(new Rect(0, Screen.height * 0.42f, Screen.width, 40), $"Время {FormatTime(playT)} · погасал {deaths} раз(а) · Enter — заново", style);
			return;
		}
		// The death label replaces every play hint while the flame is out.
		if (player.flame.Dead) GUI.Label(new Rect(0, Screen.height * 0.4f, Screen.width, 60), "Погас…", style);
		else {
			if (playT < 9f) { // первые секунды: что это вообще
				style.fontSize = Screen.height / 34;
				GUI.Label(new Rect(0, 20, Screen.width, 40),
					"Размер выбираешь сам (W больше, S меньше), топливо тает всегда. Грейся у свечей.", style);
			}
			// подсказки у мест (x, y, текст)
			Vector3 pp = player.transform.position;
			// Shows only the first hint whose point is within 7 units horizontally and 6
			// vertically of the player, so array order decides between nearby hints.
			foreach (var (x, y, text) in Hints)
				if (Mathf.Abs(x - pp.x) < 7 && Mathf.Abs(y - pp.y) < 6) {
					style.fontSize = Screen.height / 34;
					GUI.Label(new Rect(0, Screen.height * 0.88f, Screen.width, 40), text, style);
					break;
				}
		}
	}

	/// <summary>
	/// World positions (x, y) paired with the hint text shown near them.
	/// </summary>
	static readonly (float x, float y, string t)[] Hints = {
		(3.5f, 81.6f, "Стрелки / A D — идти, Пробел — прыжок"),
		(19, 81.6f, "Shift — вспышка (−15% топлива)"),
		(40, 81.6f, "Окно дует порывами. Занавеска вздувается заранее — прячься за мебель"),
		(84, 81.6f, "Капли и лужи отнимают топливо"),
		(75, 81.6f, "Институт изучения тортов. За последние годы учёным удалось съесть 97% исследуемых материалов"),
		(59.5f, 25.5f, "Тюлень. После многолетних исследований установлено: он действительно существует"),
		(355.5f, 67.6f, "Пицца предков: горячая, холодная, забытая и найденная снова"),
		(98, 81.6f, "Кладовка: паутина сгорает и забирает кусочек топлива"),
		(140, 81.6f, "Лёд в проёме тает от огня. Большое пламя (W) плавит быстрее"),
		(170, 81.6f, "Второе окно. Прячься за мебель и пережидай порыв"),
		(202, 85.6f, "Держи Пробел у верёвки: сгорит, и шкаф ляжет мостом"),
		(284, 65.6f, "Прыгни к верёвке: она роняет полку-мост через провал"),
		(376, 65.6f, "Впереди котёл: подойди и держи E, чтобы отдать часть пламени"),
		(400, 65.6f, "S — меньше: стань фитильком"),
		(12, 25.5f,  "Вода гасит мгновенно. Прыгай по уступам, жги свет факелов"),
		(40, 25.5f,  "Плоты плывут по течению: прыгай на них, пока не утонули"),
		(131, 25.5f, "Течение навстречу: перепрыгивай с плота на плот, на одном не стой"),
		(85, 25.5f,   "Пузырь метана: коснись — вспышка и подпитка. Большая форма откинет вбок"),
		(134, 25.5f, "Тёплый воздух из трубы: держи Пробел и лети наверх"),
		(244, 25.5f, "Тёплый воздух из трубы: держи Пробел и лети наверх"),
		(276, 32.5f, "Тёплые потоки несут вверх: держи Пробел"),
		(274, 44.5f, "Лопасти гасят. Проскочи между ними у стены или пережги ремень"),
		(307, 37, "Решётка поперёк потока: стань фитильком (S) и держи Пробел"),
		(284, 58.5f, "S — меньше: стань фитильком"),
		(6, 3.6f, "Холодно: в лесу пламя тает быстрее. Снег — это мелкие капли, под кронами его нет"),
		(44, 3.6f, "Ветер дует навстречу. Прячься за пнями и пережидай порыв"),
		(62, 3.6f, "Лёд тает от большого пламени (W). Тонкий лёд держит только фитилька: S"),
		(116, 3.6f, "Подпали верёвку: ствол ляжет мостом"),
		(356, 7, "Подъём без подпитки. Береги топливо: в форме фитилька оно тает медленнее"),
		(150, 3.6f, "Лёд тоньше: держит только фитилька. Нажми S и иди"),
		(205, 3.6f, "Ветер и лёд: пережидай порыв за пнём"),
		(411, 13.6f, "Ветер стих. Подойди к костру и держи E: отдай себя целиком"),
	};

	// Тексты истории: пролог и эпилог.
	static readonly string[] Prologue = {
		"Самая длинная ночь в году.",
		"В деревне есть старый обычай: в эту ночь последний огонь из каждого дома несут к Большому костру на лесной поляне. Если костёр не загорится, зима не уйдёт.",
		"Этот дом давно пуст. Нести огонь некому.",
		"На стене висит детский рисунок: человечки несут огоньки к большому костру среди деревьев.",
		"А в остывшем камине ещё тлеет последний уголёк.",
		"Его зовут Игни. И он пойдёт сам.",
	};
	static readonly string[] Epilogue = {
		"Большой костёр горит. Свет волной идёт по поляне, и камни отвечают ему знаками.",
		"Игни отдал огню всё, что у него было. Но отданный огонь не гаснет — он становится больше.",
		"Зима уйдёт. Ночи станут короче.",
		"А из большого пламени выпрыгнул маленький огонёк.",
	};
}
