using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Backbone;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	/// <summary>
	/// A Model subclass with one string and one int field, so fetch has to fill a JSON string and a
	/// JSON number; the test reads the number back through get_attribute_as_string as "3".
	/// </summary>
	class Doc : Model
	{
		public string title;
		public int count;
	}

	/// <summary>
	/// Keeps every notify payload as a string, letting the retry test see what the failure path
	/// sends to the main state.
	/// </summary>
	class Recorder : State
	{
		public List<string> seen = new List<string>();
		public override void notify(object data) { seen.Add(data as string); }
	}

	/// <summary>
	/// Forwards this behaviour's OnGUI to the static FlappyCharacter.OnGUI, so the slider test
	/// collects the tuning labels in the stub's GUI pass.
	/// </summary>
	class SliderPass : MonoBehaviour
	{
		void OnGUI() { FlappyCharacter.OnGUI(); }
	}

	/// <summary>
	/// True once no object in Host.AllObjects has this name; tests use it to see that a helper
	/// object has gone after finishing its work.
	/// </summary>
	static bool Gone(string name) { return !Host.AllObjects().Any(o => o.name == name); }

	[Fact]
	public void Model_fetch_logs_in_then_fills_fields_and_view_renders_it()
	{
		using (Game game = new Game("user_test"))
		{
			game.Server.Documents["api/doc/"] = "{\"title\": \"hello\", \"count\": 3}";
			Doc doc = new Doc { urlRoot = game.Server.Url + "api/doc/" };
			object panel = new GameObject("panel");
			object got_panel = null; Model got_model = null; int renders = 0;
			doc.add_observer(new View { panel = panel, renderer = (p, m) => { got_panel = p; got_model = m; renders++; } });
			doc.fetch();
			// fetch completes on a later frame, so Until steps frames until the view's renderer
			// has run, with 120 as its limit.
			game.Until(() => renders > 0, 120);
			Assert.Equal("hello", doc.title);
			Assert.Equal("3", doc.get_attribute_as_string("count"));
			Assert.True(game.Logged("{\"status\":\"success\"}"));
			Assert.Equal(1, renders);
			Assert.Same(panel, got_panel);
			Assert.Same(doc, got_model);
		}
	}

	[Fact]
	public void ViewState_chain_moves_appends_and_notifies()
	{
		ViewState a = new ViewState(), b = new ViewState(), c = new ViewState();
		// A state with nothing appended returns itself from execute.
		Assert.Same(a, a.execute());
		a.append(b);
		a.append(c);
		// The second append went after b, not after a: a moves to b, b moves to c, and the last
		// state c stays put.
		Assert.Same(b, a.execute());
		Assert.Same(c, b.execute());
		Assert.Same(c, c.execute());
		string heard = null;
		// events maps an event name to a handler; notify with a name that has no entry leaves it
		// uncalled.
		a.events["tap"] = e => heard = e;
		a.notify("other");
		Assert.Null(heard);
		a.notify("tap");
		Assert.Equal("tap", heard);
	}

	[Fact]
	public void Closing_transition_fades_to_next_state_and_back_returns()
	{
		using (Game game = new Game())
		{
			StateManager manager = StateManager.get_instance();
			// With no scene name, the game is expected to reach flappy_play on its own.
			game.Until(() => manager.main_state is flappy_play);
			manager.navigate("flappy_top");
			// goto_next_panel gives a StateClosing that cross-fades the two panels; the test
			// stores it as main_state itself.
			manager.main_state = manager.goto_next_panel("flappy_top", "pm_about");
			Assert.IsType<StateClosing>(manager.main_state);
			// After six frames the fade is expected to be partway: the next panel's alpha lies
			// within 0.1 to 0.9, and the old panel's alpha is its complement to three decimals
			// while both panels stay active.
			game.Frames(6);
			Assert.IsType<StateClosing>(manager.main_state);
			float next_alpha = manager.get_panel("pm_about").GetComponent<UIPanel>().alpha;
			Assert.InRange(next_alpha, 0.1f, 0.9f);
			Assert.Equal(1f - next_alpha, manager.get_panel("flappy_top").GetComponent<UIPanel>().alpha, 3);
			Assert.Contains("flappy_top", Scene.ActivePanels());
			Assert.Contains("pm_about", Scene.ActivePanels());
			// Within 30 more frames the closing state hands over to pm_about, which is then the
			// only active panel, at full alpha, with its music started.
			game.Until(() => manager.main_state is pm_about, 30);
			Assert.Equal(new[] { "pm_about" }, Scene.ActivePanels());
			Assert.Equal(1f, manager.get_panel("pm_about").GetComponent<UIPanel>().alpha);
			Assert.True(game.Logged("[audio] play relax_05_CST_ARO_pure_luxury_L1"));

			// back is checked straight after the call, so the return to flappy_top has no fade
			// frames.
			manager.back();
			Assert.IsType<flappy_top>(manager.main_state);
			Assert.Equal(new[] { "flappy_top" }, Scene.ActivePanels());
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void ActorManager_lists_children_and_clears_at_end_of_frame()
	{
		using (Game game = new Game("user_test"))
		{
			GameObject root = new GameObject("actor_root");
			GameObject child = new GameObject("actor_child");
			GameObject grandchild = new GameObject("actor_grandchild");
			// A three-level hierarchy: add_actor on the root alone is expected to register all
			// three objects.
			child.transform.parent = root.transform;
			grandchild.transform.parent = child.transform;
			ActorManager actors = ActorManager.get_instance();
			actors.add_actor(root);
			Assert.Equal(3, actors.actors.Count);
			Assert.Same(grandchild, actors.get_actor_by_name("actor_grandchild"));
			// clear_actors empties the list at once, but the objects compare equal to null only
			// after the next frame, so their destruction waits for the frame's end.
			actors.clear_actors();
			Assert.Empty(actors.actors);
			Assert.True(grandchild != null);
			game.Frames(1);
			Assert.True(root == null && child == null && grandchild == null);

			GameObject parent = new GameObject("actor_root");
			new GameObject("actor_child").transform.parent = parent.transform;
			actors.add_actor(parent);
			// After remove_actor on the root and one frame, the root's child can no longer be
			// found by name either.
			actors.remove_actor(parent);
			game.Frames(1);
			Assert.Null(actors.get_actor_by_name("actor_child"));
		}
	}

	[Fact]
	public void CommunicatorAsync_round_trips_the_api_store()
	{
		using (Game game = new Game("user_test"))
		{
			string url = game.Server.Url + "api/items/1/";
			List<string> replies = new List<string>();
			// Asserts that send returns true, then waits up to 120 frames for its callback to add
			// a reply, so each request finishes before the next one starts.
			void Call(Func<Action<string>, bool> send)
			{
				int before = replies.Count;
				Assert.True(send(r => replies.Add(r)));
				game.Until(() => replies.Count > before, 120);
			}
			// The server stores a POST or PUT body under its path and echoes it back, so the later
			// GET returns the value from the put.
			Call(cb => CommunicatorAsync.post_json(url, "{\"a\": 1}", cb));
			Assert.Equal("{\"a\": 1}", game.Server.Documents["api/items/1/"]);
			Call(cb => CommunicatorAsync.put_json(url, "{\"a\": 2}", cb));
			Call(cb => CommunicatorAsync.get(url, cb));
			Assert.Equal("{\"a\": 2}", replies.Last());
			// The form post lands in the api/ store as encoded text; the reply shows the
			// communicator appending application_name and language_code after the caller's fields.
			Call(cb => CommunicatorAsync.post(url, new Dictionary<string, string> { ["name"] = "cat" }, cb));
			Assert.StartsWith("name=cat&application_name=" + application.name + "&language_code=", replies.Last());
			Call(cb => CommunicatorAsync.delete(url, cb));
			Assert.False(game.Server.Documents.ContainsKey("api/items/1/"));
			// After delete the document is gone, so this GET gets the server's failure body with a
			// 404.
			Call(cb => CommunicatorAsync.get(url, cb));
			Assert.Equal("{\"status\":\"failure\"}", replies.Last());
			// The message holds &, =, + and a non-ASCII letter; getting it back unchanged shows
			// the values were URL-encoded on the way out and decoded by the server's ParseForm.
			Call(cb => CommunicatorAsync.post(game.Server.Url + "report/", new Dictionary<string, string> { ["message"] = "a&b=c+d é" }, cb));
			Assert.Equal("a&b=c+d é", game.Server.Reports.Last()["message"]);
			// One frame after the last reply, no object named backbone_communicator remains.
			game.Frames(1);
			Assert.True(Gone("backbone_communicator"));
		}
	}

	[Fact]
	public void CommunicatorAsync_retries_then_routes_to_error_state()
	{
		int saved = application.communication_max_elapsed_time_in_seconds;
		// The listener accepts TCP connections on a free loopback port but never answers, so every
		// request waits until it times out.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		List<Socket> accepted = new List<Socket>();
		try
		{
			// A one-second limit keeps each timeout short; the saved value is restored in finally.
			application.communication_max_elapsed_time_in_seconds = 1;
			silent.Start();
			new Thread(() => { try { while (true) { Socket s = silent.AcceptSocket(); lock (accepted) accepted.Add(s); } } catch (SocketException) { } catch (ObjectDisposedException) { } }) { IsBackground = true }.Start();
			using (Game game = new Game("user_test"))
			{
				Recorder main = new Recorder();
				StateManager.get_instance().main_state = main;
				string reply = null;
				CommunicatorAsync.get("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", r => reply = r);
				// With no error callback set, the failure ends in a "navigate flappy_start" notice
				// to the main state. The test expects three attempts in all, with tried_count 0
				// and 1 logged, and the reply callback never runs.
				game.Until(() => main.seen.Count > 0, 300);
				game.Frames(2);
				Assert.Equal(new[] { "navigate flappy_start" }, main.seen);
				Assert.True(game.Logged("tried_count:0") && game.Logged("tried_count:1"));
				lock (accepted) Assert.Equal(3, accepted.Count);
				Assert.Null(reply);
				Assert.True(Gone("backbone_communicator"));

				int errors = 0;
				// Once on_communication_error_callback is set, the same failure calls it once, and
				// five extra frames don't call it again.
				CommunicatorAsync.on_communication_error_callback = () => errors++;
				CommunicatorAsync.get("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", r => reply = r);
				game.Until(() => errors > 0, 300);
				game.Frames(5);
				Assert.Equal(1, errors);
				Assert.True(Gone("backbone_communicator"));
			}
		}
		finally
		{
			application.communication_max_elapsed_time_in_seconds = saved;
			silent.Stop();
			// Stop makes the pending AcceptSocket throw, which the accept thread catches and exits
			// on; closing the kept sockets ends the held connections.
			lock (accepted) accepted.ForEach(s => s.Close());
		}
	}

	[Fact]
	public void CommunicatorSync_and_Unity_get_and_post()
	{
		using (Game game = new Game("user_test"))
		{
			string url = game.Server.Url + "api/sync/";
			string sync_post = null, sync_get = null, unity_post = null, unity_get = null;
			// CommunicatorSync calls back before it returns, so the value can be checked at once.
			// Its form body carries a trailing & ("k=v&"), which the server stores and echoes
			// unchanged.
			CommunicatorSync.post(url, new Dictionary<string, string> { ["k"] = "v" }, r => sync_post = r);
			Assert.Equal("k=v&", sync_post);
			CommunicatorSync.get(url, r => sync_get = r);
			Assert.Equal("k=v&", sync_get);
			CommunicatorSync.post(game.Server.Url + "report/", new Dictionary<string, string> { ["message"] = "a&b=c+d é" }, r => { });
			Assert.Equal("a&b=c+d é", game.Server.Reports.Last()["message"]);
			// An unknown api path gets the failure body, and the sync communicator still hands it
			// to the callback.
			CommunicatorSync.get(url + "missing/", r => sync_get = r);
			Assert.Equal("{\"status\":\"failure\"}", sync_get);

			string unity_url = game.Server.Url + "api/unity/";
			// CommunicatorUnity replies on a later frame and sends the space as %20, with no
			// trailing &.
			CommunicatorUnity.post(unity_url, new Dictionary<string, string> { ["x"] = "a b" }, r => unity_post = r);
			game.Until(() => unity_post != null, 120);
			Assert.Equal("x=a%20b", unity_post);
			CommunicatorUnity.get(unity_url, r => unity_get = r);
			game.Until(() => unity_get != null, 120);
			Assert.Equal("x=a%20b", unity_get);
			// One frame later, no object still carries a CommunicatorUnity component.
			game.Frames(1);
			Assert.DoesNotContain(Host.AllObjects(), o => o.GetComponent<CommunicatorUnity>() != null);
		}
	}

	[Fact]
	public void TouchSystemUsage_shows_flick_direction_and_drag()
	{
		using (Game game = new Game("TouchSystemUsage"))
		{
			game.Frames(1);
			// A swipe of 300 pixels along x over 3 frames is read as a flick to the right, and the
			// drag label starts with the 300-pixel x offset.
			Scene.Swipe(100, 600, 400, 600, 3);
			Assert.Equal("Right", Host.GuiLabels[0]);
			Assert.StartsWith("(300.0, 0.0, 0.0)\n", Host.GuiLabels[1]);

			// The same distance spread over 15 frames still moves the drag by 300 in y, but the
			// flick label stays Right, so a slow drag doesn't count as a flick.
			Scene.Swipe(300, 800, 300, 500, 15);
			Assert.Equal("Right", Host.GuiLabels[0]);
			Assert.StartsWith("(0.0, 300.0, 0.0)\n", Host.GuiLabels[1]);

			// Done in 3 frames, a vertical swipe does register as a flick, here as Down.
			Scene.Swipe(300, 500, 300, 800, 3);
			Assert.Equal("Down", Host.GuiLabels[0]);
		}
	}

	[Fact]
	public void Localizer_texts_platform_keys_and_fonts_per_language()
	{
		using (Game game = new Game("pm_test"))
		{
			game.Frames(1);
			LocalizerNGUI localizer = LocalizerNGUI.get_instance();
			UIFont latin = new GameObject("latin").AddComponent<UIFont>();
			UIFont japanese = new GameObject("japanese").AddComponent<UIFont>();
			localizer.add_font("English", latin);
			localizer.add_font("Japanese", japanese);
			// A key ending in the platform name lets a template use the bare {{only_platform}} and
			// get the text for the current platform.
			localizer.add_to_dictionary("English", "only_platform_" + SystemInfoUnity.get_platform(), "on this platform");
			UILabel Label(string text)
			{
				UILabel label = new GameObject("label").AddComponent<UILabel>();
				label.text = text;
				localizer.localize(label.gameObject);
				return label;
			}
			localizer.set_language_code("English");
			// Each {{ }} placeholder is replaced from the current language's dictionary, and an
			// unknown key becomes (N/A); the label also takes the font added for that language.
			UILabel en = Label("{{pm_test.title}} / {{only_platform}} / {{missing}}");
			Assert.Equal("Hello / on this platform / (N/A)", en.text);
			Assert.Same(latin, en.font);
			localizer.set_language_code("Japanese");
			UILabel ja = Label("{{pm_test.title}}");
			Assert.Equal("こんにちは", ja.text);
			Assert.Same(japanese, ja.font);
		}
	}

	[Fact]
	public void LanguageSelection_popup_lists_the_language_files_and_sets_the_picked_one()
	{
		using (Game game = new Game("LanguageSelection"))
		{
			game.Frames(1);
			// The first tap opens the list, and the screen text then shows the English button at
			// 210,680.
			game.Tap("English");
			Assert.True(game.Shows("button \"English\" rect 210,680"));
			// Picking Japanese sets the current language and closes the list, leaving only the
			// popup that shows the chosen name.
			game.Tap("Japanese");
			Assert.Equal("Japanese", Localization.instance.currentLanguage);
			Assert.True(game.Shows("popup \"Japanese\""));
			Assert.False(game.Shows("button"));
			// Opening the list again and tapping the screen at 360,800 closes it with no new
			// choice, so exactly one [language] line is reported overall.
			game.Tap("Japanese");
			Scene.Tap(360, 800);
			Assert.False(game.Shows("button"));
			lock (Host.Lines) Assert.Single(Host.Lines, l => l.StartsWith("[language]"));
		}
	}

	[Fact]
	public void JsonSerializeTest_writes_back_child_and_list()
	{
		using (Game game = new Game("JsonSerializeTest"))
		{
			game.Frames(1);
			// The scene shows its serialised object as its only GUI label. Parsing that text back
			// with JsonFill must give the same nested values, with the grandchild left null.
			string text = Host.GuiLabels.Single();
			json_test_class again = simple_json.JsonFill.create<json_test_class>(text);
			Assert.Equal(1, again.int_value);
			Assert.Equal("parent", again.string_value);
			Assert.Equal(1.5f, again.float_value);
			Assert.Equal(new List<int> { 1, 2, 3 }, again.list_int_value);
			Assert.Equal("child", again.child.string_value);
			Assert.Equal(new List<int> { 4, 5 }, again.child.list_int_value);
			Assert.Null(again.child.child);
		}
	}

	[Fact]
	public void Pm_test_builds_localised_panel()
	{
		string saved = Environment.GetEnvironmentVariable("LANG");
		try
		{
			// The stub derives Application.systemLanguage from LANG, so it is set to English for
			// the "Hello" label and put back afterwards.
			Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
			using (Game game = new Game("pm_test"))
			{
				game.Frames(1);
				Assert.Contains("5f_top", Scene.ActivePanels());
				Assert.True(game.Shows("label \"Hello\""), string.Join("\n", game.Screen()));
				Assert.Empty(Host.Exceptions);
			}
		}
		finally { Environment.SetEnvironmentVariable("LANG", saved); }
	}

	[Fact]
	public void User_test_execute_creates_account_and_logs_in()
	{
		using (Game game = new Game("user_test"))
		{
			game.Frames(1);
			// Host.PressButton makes the next GUILayout.Button drawn with that text return true
			// once, as if clicked.
			Host.PressButton = "Execute";
			game.Until(() => Host.GuiLabels.Contains("login, account creation is succeeed"), 180);
			Assert.Single(game.Server.Users);
			Assert.Single(game.Server.Sessions);
		}
	}

	[Fact]
	public void TimeManager_fires_events_in_time_order_and_clear_stops_them()
	{
		using (Game game = new Game())
		{
			game.Frames(1);
			TimeManager time = TimeManager.get_instance();
			time.update();
			Stopwatch watch = Stopwatch.StartNew();
			List<string> fired = new List<string>();
			long late_at = 0;
			// Events added out of order fire by due time: the 50 ms one first, and the 250 ms one
			// not before 250 ms of wall-clock time.
			time.add_event(250, () => { fired.Add("late"); late_at = watch.ElapsedMilliseconds; });
			time.add_event(50, () => fired.Add("early"));
			game.Until(() => fired.Count == 2, 60);
			Assert.Equal(new[] { "early", "late" }, fired);
			Assert.True(late_at >= 250, "fired after " + late_at + " ms");
			// clear_events drops an event that is still pending, so ten more frames add nothing.
			time.add_event(30, () => fired.Add("cleared"));
			time.clear_events();
			game.Frames(10);
			Assert.Equal(2, fired.Count);
		}
	}

	[Fact]
	public void UITextureLoader_sets_texture_from_http_and_goes_away()
	{
		int port = GameServer.StandInServer.FreePort();
		HttpListener images = new HttpListener();
		images.Prefixes.Add("http://127.0.0.1:" + port + "/");
		images.Start();
		// A 33-byte body holding only the PNG signature and an IHDR header; the stub Texture reads
		// width 7 and height 5 from bytes 16 to 23 as big-endian numbers.
		byte[] png = new byte[33];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 7, 0, 0, 0, 5 }.CopyTo(png, 0);
		// The listener answers a single request only.
		images.BeginGetContext(r => { HttpListenerContext c = images.EndGetContext(r); c.Response.OutputStream.Write(png, 0, png.Length); c.Response.Close(); }, null);
		try
		{
			using (Game game = new Game("user_test"))
			{
				UITexture texture = new GameObject("texture").AddComponent<UITexture>();
				UITextureLoader loader = new GameObject("loader").AddComponent<UITextureLoader>();
				loader.ui_texture = texture;
				loader.url = "http://127.0.0.1:" + port + "/cat.png";
				// Waiting until the loader object is gone, then checking the size, shows that it
				// set the texture before going away.
				game.Until(() => Gone("loader"), 120);
				Assert.Equal(7, texture.mainTexture.width);
				Assert.Equal(5, texture.mainTexture.height);
			}
		}
		finally { images.Close(); }
	}

	[Fact]
	public void UIViewport_fits_camera_between_corners()
	{
		using (Game game = new Game("UIViewport"))
		{
			UIViewport viewport = (UIViewport)game.Started;
			viewport.topLeft = new GameObject("tl").transform;
			viewport.bottomRight = new GameObject("br").transform;
			viewport.topLeft.position = new Vector3(-2.5f, 2.5f, 0);
			viewport.bottomRight.position = new Vector3(2.5f, -2.5f, 0);
			viewport.fullSize = 4f;
			game.Frames(1);
			Camera camera = viewport.GetComponent<Camera>();
			// The rect is in fractions of the stub's 720 by 1280 screen: a 640-pixel square, 40
			// pixels from the left and 320 (0.25 of 1280) up. An orthographic size of 2 is
			// expected for a fullSize of 4.
			Assert.Equal(40f / 720, camera.rect.x, 4);
			Assert.Equal(0.25f, camera.rect.y, 4);
			Assert.Equal(640f / 720, camera.rect.width, 4);
			Assert.Equal(0.5f, camera.rect.height, 4);
			Assert.Equal(2f, camera.orthographicSize, 4);
		}
	}

	[Fact]
	public void Tiled_sprite_prompt_dialog_and_ad_message_log()
	{
		using (Game game = new Game("AdmobUnity"))
		{
			UITiledSprite tiled = new GameObject("tiled").AddComponent<UITiledSprite>();
			// Assigning Sliced has no effect, because a tiled sprite reports Tiled whatever is
			// set.
			tiled.type = UISprite.Type.Sliced;
			Assert.Equal(UISprite.Type.Tiled, tiled.type);

			GameObject dialog = new GameObject("dialog");
			dialog.SetActive(false);
			try
			{
				CommonUnity.set_prompt_dialog(dialog);
				CommonUnity.open_prompt_dialog("wait");
				Assert.True(dialog.activeSelf);
				CommonUnity.close_prompt_dialog();
				Assert.False(dialog.activeSelf);
			}
			finally { CommonUnity.prompt_dialog = null; }

			// Each message sent to JavaMessageReceiver is appended to message as "index : text" on
			// its own line, with the index counting from 0.
			game.Started.SendMessage("JavaMessageReceiver", "a");
			game.Started.SendMessage("JavaMessageReceiver", "b");
			Assert.Equal("0 : a\n1 : b\n", ((AdmobUnity)game.Started).message);
		}
	}

	[Fact]
	public void Discovery_check_and_log_reach_the_server()
	{
		using (Game game = new Game())
		{
			// Starting the game leads the server to create one profile; its key is the user that
			// the discovery and log requests below are sent for.
			game.Until(() => game.Server.Profiles.Count == 1);
			string user = game.Server.Profiles.Keys.Single();
			Server<FlappyDiscovery> discoveries = Server<FlappyDiscovery>.get_instance();
			// The server's Discoveries set returns true only the first time a (user, level) pair
			// is added, so the first check reports discovered and the repeat reports false.
			Assert.True(FlappyDiscovery.check(2));
			game.Until(() => discoveries.objects() != null, 120);
			Assert.True(discoveries.objects().Single().discovered);
			// result_objects is cleared so the next Until waits for the new reply instead of
			// seeing the old one.
			discoveries.result_objects = null;
			FlappyDiscovery.check(2);
			game.Until(() => discoveries.objects() != null, 120);
			Assert.False(discoveries.objects().Single().discovered);
			Assert.Contains((user, 2), game.Server.Discoveries);

			FlappyLog.log("opened_menu");
			game.Until(() => game.Server.Logs.Contains((user, "opened_menu")), 120);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void FlappyCharacter_sliders_draw_tuning_labels()
	{
		// The sliders may write these statics, so all twelve are saved first and put back in
		// finally.
		float[] saved = { FlappyCharacter.sprite_width, FlappyCharacter.sprite_height, FlappyCharacter.jump_velocity, FlappyCharacter.jump_accel,
			FlappyCharacter.gravity, FlappyCharacter.accel_relax, FlappyCharacter.velocity_relax, FlappyCharacter.velocity_gain,
			FlappyStage.obstacle_initial, FlappyStage.obstacle_distance, FlappyPipe.top_margin, FlappyPipe.bottom_margin };
		try
		{
			using (Game game = new Game("AdmobUnity"))
			{
				new GameObject("sliders").AddComponent<SliderPass>();
				game.Frames(1);
				List<string> labels = Host.GuiLabels;
				// 24 labels in name/value pairs: jump_velocity and gravity come first with their
				// current values, and bottom_margin is the last pair. The stub slider returns its
				// value clamped, so jump_velocity keeps 1035.
				Assert.Equal(24, labels.Count);
				Assert.Equal(new[] { "jump_velocity", "1035", "gravity", "-9000" }, labels.Where((l, i) => i == 0 || i == 1 || i == 4 || i == 5));
				Assert.Equal("bottom_margin", labels[22]);
				Assert.Equal(1035f, FlappyCharacter.jump_velocity);
			}
		}
		finally
		{
			FlappyCharacter.sprite_width = saved[0]; FlappyCharacter.sprite_height = saved[1]; FlappyCharacter.jump_velocity = saved[2]; FlappyCharacter.jump_accel = saved[3];
			FlappyCharacter.gravity = saved[4]; FlappyCharacter.accel_relax = saved[5]; FlappyCharacter.velocity_relax = saved[6]; FlappyCharacter.velocity_gain = saved[7];
			FlappyStage.obstacle_initial = saved[8]; FlappyStage.obstacle_distance = saved[9]; FlappyPipe.top_margin = saved[10]; FlappyPipe.bottom_margin = saved[11];
		}
	}
}
