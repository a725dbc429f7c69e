// The host's part (it builds the scenes in code in place of Unity's scene files): the objects, names, tags, components and Inspector values that the scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuguPonHost
{
	/// <summary>
	/// Builds each scene's objects by path when the engine loads a scene: G creates any missing
	/// part of a path on first use and returns the same object after, A adds a component there, and
	/// the small helpers repeat the board, button, label and photo patterns the scripts look up by
	/// name.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// The host's load command accepts only these names; Build throws for any other.
		/// </summary>
		public static readonly string[] Names = { "Init", "Story", "HomeGugupon", "StageGugupon", "main_play", "Test" };
		const string UI = "/UI Root/Camera/", P = UI + "Panel/";
		/// <summary>
		/// made maps full paths to objects of the scene being built and is emptied on each Build;
		/// prefabs outlives scenes, so each prefab name is made once per run.
		/// </summary>
		static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>(), prefabs = new Dictionary<string, GameObject>();

		public static void Build(string name)
		{
			// LoadScene has already killed the old scene's unkept objects, so clearing made keeps
			// G from handing them back.
			made.Clear();
			// Every scene gets a camera tagged MainCamera, which the host's Camera.main calls rely
			// on.
			Camera cam = A<Camera>("/Main Camera", "MainCamera");
			cam.orthographicSize = 5.4f;
			switch (name) {
			case "Init": Init(); break;
			// Story's fade panel lies under /MovieControl/UI Root/Camera/PanelBlack through
			// Black's prefix.
			case "Story": Black("/MovieControl"); A<BoardStory>("/MovieControl"); break;
			case "HomeGugupon": Home(); break;
			case "StageGugupon": Map(cam); break;
			case "main_play": Play(); break;
			case "Test":
				A<Test>("/Test");
				A<test_photo>("/test_photo");
				A<SpriteRenderer>("/map_my_photo");
				A<ShowMapPhoto>("/map_my_photo");
				break;
			default: throw new ArgumentException("no scene " + name);
			}
		}

		static void Init()
		{
			A<StageManager>("/StageManager");
			AudioManager am = A<AudioManager>("/AudioManager");
			// One clip per enum name, in the order Enum.GetNames gives (by underlying value).
			am.sound = Clips(Enum.GetNames(typeof(SoundID)));
			am.music = Clips(Enum.GetNames(typeof(BGMID)));
			// The host's look reads its music line from this path.
			A<AudioSource>("/AudioManager/BgmSource");
			A<AudioSource>("/AudioManager/SoundSource");
			A<MitvManager>("/MitvManager");
			A<MirenorManager>("/MirenorManager");
			A<Net>("/NetManager");
			Black("");
			A<UISprite>(UI + "logo").spriteName = "logo";
			A<GameInitManager>("/GameInitManager").waitLogoSec = 2;
		}

		static void Home()
		{
			Black("");
			SysMessage();
			A<SpriteRenderer>("/background");
			Labels(P + "board_home/", "txt_anykey", "version");
			A<BoardHome>(P + "board_home");
			string f = Board<BoardFirstMirenor>(P + "boardFirstMirenor");
			Buttons(f, null, "btn_left", "btn_right", "btn_change_nickname", "btn_ok");
			Photo(f + "photo_image", null);
			Labels(f, "txt_photo_num", "txt_nickname");
		}

		static void Map(Camera cam)
		{
			// The camera's limit is 19.2 units wide, the same as the x offset of the second map
			// part placed below.
			MoveSmooth ms = cam.gameObject.AddComponent<MoveSmooth>();
			ms.hasLimit = true;
			ms.limitRect = new Rect(0, 0, 19.2f, 0);
			A<GameStageGugupon>("/GameManager");
			Black("");
			SysMessage();
			for (int i = 1; i <= 2; i++) {
				string s = "/Map/stage_0" + i;
				G(s).transform.position = new Vector3(19.2f * (i - 1), 0, 0);
				G(s + "/map_anim");
				G(s + "/map_fog_anim");
			}
			GameMap map = A<GameMap>("/Map");
			map.stageObjs = new GameObject[16];
			// Sixteen prefabs named Stage_01 to Stage_16; (i + 1).ToString("00") turns 1 into
			// "01".
			for (int i = 0; i < 16; i++) map.stageObjs[i] = Pf("Stage_" + (i + 1).ToString("00"), StagePrefab);
			map.myPhotoObj = Pf("map_my_photo", p => p.AddComponent<ShowMapPhoto>());
			map.friendPhotoObj = Pf("map_friend_photo", p => p.AddComponent<ShowMapPhoto>());

			Buttons(P, "Button", "btn_page_prew", "btn_vsAI", "btn_service", "btn_shop", "btn_rank", "btn_option", "btn_page_next");
			Buttons(Board<BoardWelcome>(P + "board_welcome"), null, "btn_welcome_ok");
			string f = Board<BoardStage>(P + "board_stage");
			Buttons(f, "Button", "btn_play_cost_energy", "btn_cancel");
			Labels(f, "txt_stagenum", "txt_stagename", "txt_stage_myscore", "txt_stage_worldscore", "txt_stagedescribe", "PassTag/txt_num_pass");
			Boss(f + "photo");
			Buttons(Board<BoardNoEnergy>(P + "board_noenergy"), null, "btn_diamond", "btn_cancel");
			f = Board<BoardVsAI>(P + "board_vsai");
			for (int i = 0; i < 3; i++) {
				// For i = 0 the button is .../btn_ai_0, with a photo sprite photo_ai_0 and its two
				// labels.
				string b = f + "btn_ai_" + i;
				Buttons(f, "Button", "btn_ai_" + i);
				A<UISprite>(b + "/photo").spriteName = "photo_ai_" + i;
				Labels(b + "/", "cost_energy", "earn_energy");
			}
			Buttons(f, "Button", "btn_cancel");
			f = Board<BoardService>(P + "board_service");
			Buttons(f, "Button", "btn_cancel");
			Labels(f, "txt_player_pid");
			Shop(P);
			f = Board<BoardRank>(P + "board_rank");
			Buttons(f, "Button", "btn_cancel");
			Labels(f, "MyRank", "MyName", "MyStage", "MyScore");
			Photo(f + "MyPhoto", null);
			for (int i = 0; i < 10; i++) {
				string r = f + "rank_" + i + "/";
				// Row 0 gets labels Name0, Stage0 and Score0 under rank_0/, all tagged TopRank
				// like its photo.
				foreach (string n in new[] { "Name", "Stage", "Score" }) A<UILabel>(r + n + i, "TopRank");
				Photo(r + "photo_" + i, "TopRank");
			}
			// G returns the object Board already made, so GetComponent finds the BoardRank added
			// there.
			BoardRank rank = G(P + "board_rank").GetComponent<BoardRank>();
			rank.myColor = Color.yellow;
			rank.friendColor = Color.green;
			rank.defaultColor = Color.white;
			Buttons(Board<BoardOption>(P + "board_option"), null, "btn_setting", "btn_left", "btn_right", "btn_cancel");
			A<UILabel>(P + "game_message/marquee");
			A<MoveMarquee>(P + "game_message/marquee");
			Labels(P + "player_info/", "txt_player_energy", "txt_player_diamond", "txt_player_score", "txt_reload_time");
		}

		static void Play()
		{
			A<GameMainPlayManager>("/GameManager");
			A<BoardTool>("/BoardTool");
			A<WriteAnsToText>("/BoardTool");
			table t = A<table>("/mainTable");
			t.PceBase = Pf("pce_base");
			t.PceStone = Pf("pce_stone");
			t.PceFire = Pf("pce_fire");
			t.PceBomb = Pf("pce_bomb");
			t.PceFace = new GameObject[42];
			// Face prefabs pce_00 to pce_41.
			for (int i = 0; i < 42; i++) t.PceFace[i] = Pf("pce_" + i.ToString("00"));
			string[] lines = { "Vertical", "Horizontal", "Topleft", "Topright", "Downleft", "Downright", "Select" };
			t.LinesObject = new GameObject[14];
			// The first seven use "Line", the rest "Line2P", with the same seven suffixes: i = 8
			// gives "Line2PHorizontal".
			for (int i = 0; i < 14; i++) t.LinesObject[i] = Pf((i < 7 ? "Line" : "Line2P") + lines[i % 7]);
			t.BombAnim = Pf("bomb_anim", p => p.AddComponent<Animator>());
			t.ComboAnim = Pf("combo_anim", p => p.AddComponent<Animator>());
			t.waitBombShowTime = 1;
			t.waitLineShowTime = 0.5f;
			foreach (string n in new[] { "DrawClearLine_1P", "DrawClearLine_2P" }) {
				DrawClearLine d = A<DrawClearLine>("/mainTable/" + n);
				d.lineObjects = Pf("clear_line");
				d.sound = Clips(new[] { "line_draw", "line_turn", "line_clear" });
			}
			A<SpriteRenderer>("/mainTable/cursor_up");
			A<MoveSmooth>("/mainTable/cursor_up");
			foreach (string n in new[] { "cursor_2p_up", "bg_stage", "bg_battle_0", "bg_battle_1", "bg_battle_2" }) A<SpriteRenderer>("/mainTable/" + n);
			A<SpriteRenderer>("/mainTable/table_words", "InitOnly");
			// Look projects these two corners to the screen to report the cell spacing.
			G("/mainTable/pce_pos/pos_topleft").transform.position = new Vector3(-6.6f, 3.6f, 0);
			G("/mainTable/pce_pos/pos_bottomright").transform.position = new Vector3(6.6f, -3.6f, 0);

			winPlayResult win = A<winPlayResult>("/PlayAnimatWin");
			win.winJpg = Pf("win_jpg");
			win.boy = Pf("win_boy");
			win.word = Pf("win_word");
			win.blackView = Pf("black_view");
			win.moveSpeed = 10;
			win.shakeSpeed = 60;
			losePlayResult lose = A<losePlayResult>("/PlayAnimatLose");
			lose.yelloLine = Pf("lose_line");
			lose.girl = Pf("lose_girl");
			lose.world = Pf("lose_word");
			// Both result animations share one black_view prefab.
			lose.blackView = win.blackView;
			lose.moveSpeed = 10;
			lose.shakeSpeed = 60;
			lose.delayTime = 1;
			// One prefab per ComboMode name in the order Enum.GetNames gives, named combo_ plus
			// the name in lower case.
			A<PlayAnimatCombo>("/PlayAnimatCombo").comboCloneImages = Array.ConvertAll(Enum.GetNames(typeof(ComboMode)), n => Pf("combo_" + n.ToLowerInvariant()));

			Black("");
			SysMessage();
			string q = UI + "panel/";
			Buttons(q, "Button", "btn_game_quit", "btn_undo");
			A<UILabel>(q + "txt_anykey").text = "<点任意键继续>";
			Labels(q + "ui_stage/", "txt_stagenum", "txt_stagename", "txt_stagescore", "txt_time_h", "txt_time_m", "txt_time_s");
			// Bare objects with no component, made only so scripts can find them by path.
			foreach (string n in new[] { "board_player", "board_ai", "board_1", "board_2" }) G(q + "ui_stage/" + n);
			Labels(q + "ui_battle1/", "txt_count_1", "txt_count_2");
			string r = q + "board_reward/";
			A<BoardReward>(q + "board_reward");
			G(r + "diamond_and_energy");
			Labels(r + "energy_only/", "txt_num_energy");
			Buttons(r + "energy_only/", null, "btn_reward_ok");
			// Both result boards get the same tag, labels and button; only stage_completed also
			// gets txt_num_diamond below.
			foreach (string m in new[] { "stage_completed/", "mission_completed/" }) {
				A<UISprite>(r + m + "tag_newrecord");
				Labels(r + m, "txt_stage_nowscore", "txt_stage_myrecord", "txt_stage_worldrecord", "txt_num_energy");
				Buttons(r + m, null, "btn_reward_ok");
			}
			Labels(r + "stage_completed/", "txt_num_diamond");
			Shop(q);
			Boss(q + "PhotoBoss");
			Photo(q + "PhotoMy", null);
			A<BoardOkCancel>(q + "BoardQuitAlert");
			Buttons(q + "BoardQuitAlert/", null, "btn_ok", "btn_cancel");
			A<BoardUndo>(q + "BoardUndoAlert");
			Buttons(q + "BoardUndoAlert/", null, "btn_ok", "btn_cancel");
			G(q + "BoardUndoAlert/background");
		}

		static void Shop(string panel)
		{
			string f = Board<BoardShop>(panel + "board_shop");
			Buttons(f, null, "btn_buy_0", "btn_buy_1", "btn_cancel");
			Labels(f, "txt_player_diamond");
			for (int i = 0; i < 2; i++) {
				Labels(f + "item_" + i + "/", "item_count_origin", "item_count", "cost_count", "unit");
				A<UISprite>(f + "item_" + i + "/first_only").spriteName = "first_only";
			}
			BoardShop s = G(panel + "board_shop").GetComponent<BoardShop>();
			// Two shop items, index 0 and 1, matching btn_buy_0/1 and item_0/1.
			s.diamondNumList = new[] { 20, 100 };
			s.diamondSaleNumList = new[] { 40, 200 };
			s.moneyCostList = new[] { 6, 30 };
		}

		// A stage on the map: StageObj shows one of Clear, Now, Wait, the frame "outer" and the "diamond" mark.
		static void StagePrefab(GameObject p)
		{
			p.tag = "StageObj";
			p.AddComponent<BoxCollider2D>();
			GameObject num = Child(p, "StageNum");
			foreach (string n in new[] { "outerUp", "outerDown", "outerLeft", "outerRight", "front" }) {
				GameObject c = Child(num, n);
				c.AddComponent<MeshRenderer>();
				c.AddComponent<TextMesh>();
			}
			num.AddComponent<StageNum>();
			// StageObj.ChangeStatus finds children by StageStatus value names, so these names must
			// match them.
			foreach (string n in new[] { "Clear", "Now", "Wait", "outer", "diamond" }) Child(p, n).AddComponent<SpriteRenderer>();
			// StageObj is added after all the children it looks up exist.
			p.AddComponent<StageObj>();
		}

		// A prefab (an asset, made once); init adds what it has beside the 1x1 sprite.
		static GameObject Pf(string name, Action<GameObject> init = null)
		{
			GameObject p;
			if (!prefabs.TryGetValue(name, out p)) {
				// Engine.Prefab keeps the object out of the scene lists and gives it a
				// SpriteRenderer; init runs only on first creation, so a later call with another
				// init gets the first object unchanged.
				prefabs[name] = p = Engine.Prefab(name);
				if (init != null) init(p);
			}
			return p;
		}

		static GameObject Child(GameObject parent, string name)
		{
			var g = new GameObject(name);
			// Children made here bypass made, so G cannot reach them by path.
			g.transform.parent = parent.transform;
			return g;
		}

		// The fade panel of a scene (or of prefix's UI Root).
		static void Black(string prefix)
		{
			// Prefix "" gives /UI Root/Camera/PanelBlack; prefix /MovieControl gives
			// /MovieControl/UI Root/Camera/PanelBlack.
			string p = prefix + UI + "PanelBlack";
			A<UISprite>(p);
			A<TweenAlpha>(p).duration = 0.5f;
			A<PlayFadeInOut>(p);
		}

		static void SysMessage()
		{
			string s = UI + "BoardSysMessage";
			A<BoardSysMessage>(s);
			Labels(s + "/PanelMessage/", "txt_message");
			Buttons(s + "/PanelMessage/", null, "btn_ok");
			A<UILabel>(s + "/PanelLogin/txt_wait").text = "连线中...";
		}

		// A board that opens with ShowBoardTween; returns the path of its front.
		static string Board<T>(string path) where T : Component
		{
			A<ShowBoardTween>(path);
			// The named texture makes look report "picture board_background" for each board.
			A<UITexture>(path + "/background").mainTexture = new Texture2D { name = "board_background" };
			G(path + "/front");
			A<T>(path);
			return path + "/front/";
		}

		static void Boss(string path)
		{
			A<UISprite>(path);
			A<SetBossPhoto>(path);
		}

		static void Photo(string path, string tag)
		{
			A<UITexture>(path, tag);
			A<ShowUrlImage>(path);
		}

		static void Buttons(string prefix, string tag, params string[] names)
		{
			// The normal sprite is set to the button's own name, so look shows "sprite btn_ok" and
			// that name can be given to click.
			foreach (string n in names) A<UIButton>(prefix + n, tag).normalSprite = n;
		}

		static void Labels(string prefix, params string[] names)
		{
			foreach (string n in names) A<UILabel>(prefix + n);
		}

		static AudioClip[] Clips(string[] names)
		{
			return Array.ConvertAll(names, n => new AudioClip(n));
		}

		static T A<T>(string path, string tag = null) where T : Component
		{
			// Repeated calls on one path reuse the object but add another component each time.
			return G(path, tag).AddComponent<T>();
		}

		// The object at path ("/a/b/c"), made with the missing parts of its path.
		static GameObject G(string path, string tag = null)
		{
			GameObject g;
			if (!made.TryGetValue(path, out g)) {
				// G("/a/b/c"): i = 4, the object is named c and parented to G("/a/b"), which
				// recurses to G("/a"), where i = 0 makes it a root.
				int i = path.LastIndexOf('/');
				g = new GameObject(path.Substring(i + 1));
				if (i > 0) g.transform.parent = G(path.Substring(0, i)).transform;
				made[path] = g;
			}
			// A tag given later replaces the one set before.
			if (tag != null) g.tag = tag;
			return g;
		}
	}
}
