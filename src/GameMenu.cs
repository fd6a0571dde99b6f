/*
 * Draws the main, pause, settings and controls screens with IMGUI and handles keyboard and mouse
 * navigation for them. GameManager.Awake adds this component. Update opens the pause screen on Esc
 * during play and forces scr to None whenever the game is neither on the title nor paused. Row is
 * used both for drawing and for mouse hit tests, so the two stay in line. Activate calls
 * gm.EatInput, so a confirming key or click does not reach gameplay. Volumes are read and written
 * through GameAudio.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

// Меню на IMGUI: одна камера и без вечной иерархии UGUI.
// Главное меню, пауза, настройки громкости и список управления; клавиатура или мышь.
[RequireComponent(typeof(GameManager))]
public class GameMenu : MonoBehaviour {
	/// <summary>
	/// None means no screen is drawn and Update only watches for Esc.
	/// </summary>
	enum Scr { None, Main, Pause, Controls, Settings }
	Scr scr;
	/// <summary>
	/// Index into Items(); Go resets it to 0.
	/// </summary>
	int sel;
	GameManager gm;
	GUIStyle st;

	static readonly string[] ControlLines = {
		"A D / стрелки  —  идти",
		"Пробел  —  прыжок, в потоке держать для подъёма",
		"W / стрелка вверх  —  пламя больше",
		"S / стрелка вниз  —  пламя меньше",
		"Shift / X  —  вспышка-рывок",
		"E (держать)  —  отдать пламя",
		"Esc  —  пауза",
	};

	void Awake() { gm = GetComponent<GameManager>(); } // сначала Awake, потом чужой Start

	bool WebGL => false;

	/// <summary>
	/// Esc and "back" go here: the main screen on the title, the pause screen otherwise.
	/// </summary>
	Scr Home => gm.state != GameManager.State.Title ? Scr.Pause : Scr.Main;

	/// <summary>
	/// Activate dispatches by position, so changing an item's order changes what it does.
	/// </summary>
	string[] Items() {
		switch (scr) {
			case Scr.Main: return WebGL
				? new[] { "Играть", "Управление", "Настройки" }
				: new[] { "Играть", "Управление", "Настройки", "Выход" };
			case Scr.Pause: return new[] { "Продолжить", "Начать с чекпоинта", "Настройки", "Управление", "В главное меню" };
			case Scr.Settings: return new[] { "Музыка", "Звуки", "Назад" };
			default: return new[] { "Назад" }; // Controls
		}
	}

	/// <summary>
	/// Each row is height/13 tall and 1.1 × height wide. At 1080 px, pause row 2 starts at 324 + 2
	/// × 83.1 ≈ 490.
	/// </summary>
	Rect Row(int i) { // строки — и для отрисовки, и для курсора мыши
		float h = Screen.height / 13f, w = Screen.height * 1.1f;
		float y = scr == Scr.Main ? 0.5f : scr == Scr.Controls ? 0.78f : 0.3f;
		return new Rect((Screen.width - w) / 2, Screen.height * y + i * h, w, h);
	}

	/// <summary>
	/// The bar fills the right half of the row minus 20 px and the middle 40% of its height.
	/// </summary>
	static Rect Bar(Rect r) => new Rect(r.x + r.width * 0.5f + 20, r.y + r.height * 0.3f, r.width * 0.5f - 20, r.height * 0.4f);
	/// <summary>
	/// Only the first two settings rows (music, sounds) are sliders.
	/// </summary>
	bool Slider(int i) => scr == Scr.Settings && i < 2;
	static float Val(int i) => i == 0 ? GameAudio.MusicMul : GameAudio.SfxMul;

	void Update() {
		var k = Keyboard.current; var m = Mouse.current;
		bool menuOpen = gm.state == GameManager.State.Title || gm.paused;
		bool esc = k != null && k.escapeKey.wasPressedThisFrame;
		if (!menuOpen) {
			scr = Scr.None;
			// Esc opens the pause screen only while Playing, not during story, finale or win, or
			// on an eaten frame.
			if (esc && gm.Playing) { gm.SetPause(true); GameAudio.Ui(Snd.UiPause); Go(Scr.Pause); }
			return;
		}
		// Entering menu state with no screen, as on the title at startup, picks Home.
		if (scr == Scr.None) Go(Home);
		var items = Items();
		// On the main screen, Back does nothing.
		if (esc) { Back(); return; }
		if (k != null) {
			int d = (k.downArrowKey.wasPressedThisFrame || k.sKey.wasPressedThisFrame ? 1 : 0)
				  - (k.upArrowKey.wasPressedThisFrame || k.wKey.wasPressedThisFrame ? 1 : 0);
			// Wraps around: from 0, pressing up on five items gives (0 − 1 + 5) % 5 = 4.
			if (d != 0) sel = (sel + d + items.Length) % items.Length;
			int x = (k.rightArrowKey.wasPressedThisFrame ? 1 : 0) - (k.leftArrowKey.wasPressedThisFrame ? 1 : 0);
			if (x != 0 && Slider(sel))
				GameAudio.SetVolume(sel == 0, Mathf.Round((Val(sel) + x * 0.1f) * 10) / 10f);
			if (k.enterKey.wasPressedThisFrame || k.spaceKey.wasPressedThisFrame) Activate(sel);
		}
		if (m == null) return; // нет мыши — только клавиатура
		var pos = m.position.ReadValue();
		pos.y = Screen.height - pos.y; // IMGUI считает сверху
		int hot = -1;
		// If rows overlap, the last matching row wins.
		for (int i = 0; i < items.Length; i++) if (Row(i).Contains(pos)) hot = i;
		// Selection follows the cursor only when it moves, so a resting mouse does not undo
		// keyboard selection.
		if (hot >= 0 && m.delta.ReadValue() != Vector2.zero) sel = hot; // указали — выделили
		if (hot < 0) return;
		if (Slider(hot) && m.leftButton.isPressed) { // бегунок тянется с зажатой кнопкой
			var b = Bar(Row(hot));
			if (pos.x >= b.x - 10 && pos.x <= b.xMax + 10) { // не хватай курсор у чужого бегунка
				// Maps the cursor to 0..1 and rounds to tenths: 73% along the bar gives 0.7.
				GameAudio.SetVolume(hot == 0, Mathf.Round(Mathf.Clamp01((pos.x - b.x) / b.width) * 10) / 10f);
				return;
			}
		} else if (m.leftButton.wasPressedThisFrame) {
			sel = hot; Activate(hot);
		}
	}

	/// <summary>
	/// Controls and Settings return to Home; Pause resumes; Main does nothing.
	/// </summary>
	void Back() {
		if (scr == Scr.Controls || scr == Scr.Settings) Go(Home);
		else if (scr == Scr.Pause) Resume();
	}
	void Resume() { gm.SetPause(false); scr = Scr.None; }

	void Go(Scr s) { scr = s; sel = 0; }

	void Activate(int i) {
		if (Slider(i)) return; // ползунком двигают влево-вправо, а не кликают
		GameAudio.Ui(Snd.UiClick);
		gm.EatInput(); // Enter/клик в этом кадре — не ввод игры
		switch (scr) {
			case Scr.Main:
				// After this, state is Story, not Title, so menuOpen is false from the next frame.
				if (i == 0) { gm.StartGame(); scr = Scr.None; } // сначала пролог, потом игра
				else if (i == 1) Go(Scr.Controls);
				else if (i == 2) Go(Scr.Settings);
				else Application.Quit();
				break;
			case Scr.Pause:
				if (i == 0) Resume();
				else if (i == 1) { gm.Respawn(); Resume(); }
				else if (i == 2) Go(Scr.Settings);
				else if (i == 3) Go(Scr.Controls);
				else SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); // жёсткий сброс состояния
				break;
			// The only item on the Controls screen.
			default: Go(Home); break; // назад
		}
	}

	void OnGUI() {
		if (scr == Scr.None) return;
		GUI.skin.font = GameManager.UiFont;
		// Lower depth draws later, so the menu lies above the HUD that GameManager draws.
		GUI.depth = -10; // меню поверх игрового интерфейса
		if (st == null) st = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, fontStyle = FontStyle.Bold };
		int h = Screen.height;
		var full = new Rect(0, 0, Screen.width, h);
		var warm = new Color(1, .82f, .58f);
		// Pause and sub-screens get a darker backdrop than the main screen.
		GUI.color = new Color(0, 0, 0, scr == Scr.Main ? .6f : .75f); GUI.DrawTexture(full, Texture2D.whiteTexture);
		GUI.color = Color.white;
		st.normal.textColor = warm;
		if (scr == Scr.Main) {
			st.fontSize = h / 8;
			GUI.Label(new Rect(0, h * 0.15f, Screen.width, h * 0.2f), "Огонёк", st);
			st.fontSize = h / 32;
			GUI.Label(new Rect(0, h * 0.36f, Screen.width, 40), "Самая длинная ночь. Холодный дом. Дойди до большого костра.", st);
		} else {
			st.fontSize = h / 12;
			GUI.Label(new Rect(0, h * 0.1f, Screen.width, h * 0.15f),
				scr == Scr.Pause ? "Пауза" : scr == Scr.Settings ? "Настройки" : "Управление", st);
		}
		st.fontSize = h / 28;
		if (scr == Scr.Controls) // список-подсказка над пунктом меню, а не вместо него
			for (int i = 0; i < ControlLines.Length; i++)
				GUI.Label(new Rect(0, h * (0.26f + i * .07f), Screen.width, h * .07f), ControlLines[i], st);
		var items = Items();
		for (int i = 0; i < items.Length; i++) {
			var r = Row(i); bool on = i == sel;
			if (on) { GUI.color = new Color(1, .6f, .2f, .22f); GUI.DrawTexture(r, Texture2D.whiteTexture); GUI.color = Color.white; }
			// The selected row is drawn brighter; others use the warm color at 70% alpha.
			st.normal.textColor = on ? new Color(1, .96f, .8f) : new Color(warm.r, warm.g, warm.b, .7f);
			if (!Slider(i)) GUI.Label(r, items[i], st);
			else { // название — слева, бегунок — справа
				st.alignment = TextAnchor.MiddleRight;
				GUI.Label(new Rect(r.x, r.y, r.width * .5f, r.height), items[i], st);
				st.alignment = TextAnchor.MiddleCenter;
				var b = Bar(r);
				GUI.color = new Color(1, 1, 1, .15f); GUI.DrawTexture(b, Texture2D.whiteTexture);
				GUI.color = on ? new Color(1, .75f, .3f) : new Color(1, .6f, .25f, .7f);
				// The fill width is the volume multiplier times the bar width, so 0.5 fills half
				// the bar.
				GUI.DrawTexture(new Rect(b.x, b.y, b.width * Val(i), b.height), Texture2D.whiteTexture);
				GUI.color = Color.white;
				GUI.Label(b, Mathf.RoundToInt(Val(i) * 100) + "%", st);
			}
		}
	}
}
