/*
 * End-to-end tests that boot the whole game through the Game harness and drive it frame by frame
 * with taps, given either as screen coordinates or as captions. They check the active panels, the
 * screen listing, the log lines and what the test server recorded. The helpers share one flow:
 * Boot waits for play plus a fetched profile, Open taps a caption and waits for a panel, and
 * ScoreAndCrash steers the cat through the first pipe so the round ends with a score. Each test
 * owns a Game in a using block, so its engine, server and data folder are dropped at the end.
 * Several tests seed UnityEngine.Random with 7 so pipe placement repeats from run to run.
 */
using System;
using System.IO;
using System.Linq;
using Backbone;
using GameServer;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// The current top-level state; tests check its type to tell whether the game has reached play.
	/// </summary>
	static State Main { get { return StateManager.get_instance().main_state; } }
	/// <summary>
	/// Username of this device's account; the server's per-user tables such as Logs, BroadcastReads
	/// and UserData are keyed by it.
	/// </summary>
	static string User { get { return user_manager.get_instance().get_username(); } }
	/// <summary>
	/// Counts matching log lines under the same lock on Host.Lines that Game.Logged takes, so the
	/// list is not read while it is being appended to.
	/// </summary>
	static int Count(string text) { lock (Host.Lines) return Host.Lines.Count(l => l.Contains(text)); }

	/// <summary>
	/// Taps a caption, then polls up to 120 frames for the named panel to become active. If it
	/// never does, the failure message carries the whole screen listing, so a missing or renamed
	/// button shows up in the test output.
	/// </summary>
	static void Open(Game game, string caption, string panel)
	{
		game.Tap(caption);
		for (int i = 0; i < 120 && !Scene.ActivePanels().Contains(panel); i++) game.Frames(1);
		Assert.True(Scene.ActivePanels().Contains(panel), string.Join("\n", game.Screen()));
	}

	/// <summary>
	/// Boots to play and waits for the account's login (a profile is fetched once logged in).
	/// </summary>
	static Game Boot(Game game)
	{
		// The profile is waited for as well as the state, because play can be reached before login
		// completes; Boot_shows_play_with_ready_popup waits for the two separately.
		game.Until(() => Main is flappy_play && game.Server.Profiles.Count == 1);
		// A few extra frames let the play screen settle after login before a test starts tapping.
		game.Frames(10);
		return game;
	}

	/// <summary>
	/// The cat's visible frame; its localPosition.y is what the steering and fall checks read.
	/// </summary>
	static Transform Cat() { return GameObject.Find("character").transform.FindChild("frame"); }

	/// <summary>
	/// The body frames of the first pipe the cat has not yet passed: top and bottom by sprite name.
	/// </summary>
	static Transform[] NextPipe()
	{
		// Pipe bodies are the "frame" objects under a "collision" parent whose sprite starts with
		// "pipe_". This keeps the cat's frame, which sits under "character", out of the list.
		var frames = Host.AllObjects().Where(o => o.name == "frame" && o.transform.parent != null && o.transform.parent.name == "collision")
			.Select(o => o.transform).Where(t => t.GetComponent<UISprite>().spriteName.StartsWith("pipe_")).ToList();
		// A pipe whose x is below 200 counts as passed, so the nearest unpassed pipe has the
		// smallest x at or above 200. If no such pipe is left, Min throws on the empty sequence,
		// so callers must use this while a pipe is still ahead.
		float x = frames.Where(t => t.localPosition.x >= 200).Min(t => t.localPosition.x);
		// The top and bottom bodies of one pipe share an x; sorting by y descending puts the upper
		// body first.
		var pipe = frames.Where(t => t.localPosition.x == x).OrderByDescending(t => t.localPosition.y).ToList();
		// The top body is picked by its sprite name, and the lowest frame at that x is taken as
		// the bottom.
		return new[] { pipe.First(t => t.GetComponent<UISprite>().spriteName.StartsWith("pipe_top")), pipe.Last() };
	}

	/// <summary>
	/// Starts a round and taps whenever the cat sinks 40 below the first pipe's gap middle until that pipe
	/// is passed (or the round ends), then lets the cat fall; returns when the result popup shows.
	/// </summary>
	static void ScoreAndCrash(Game game)
	{
		// The first tap closes the ready popup and starts the round.
		Scene.Tap(360, 1000);
		Transform[] pipe = NextPipe();
		// The pipe array is captured once, so the loop ends when that same pipe drops below x 200
		// or when the result popup appears.
		while (pipe[0].localPosition.x >= 200 && !Scene.ActivePanels().Contains("flappy_result"))
		{
			// Gap edges: top is the lower edge of the top body (centre minus half its height), and
			// bottom is the upper edge of the bottom body. For example, a top body at y 500 and a
			// bottom body at y -300, each 400 high, give edges 300 and -100 and a middle of 100,
			// so a tap is sent only while the cat is below 60.
			float top = pipe[0].localPosition.y - pipe[0].localScale.y / 2, bottom = pipe[1].localPosition.y + pipe[1].localScale.y / 2;
			// Tapping only below the threshold keeps the cat hovering near the middle of the gap;
			// otherwise one frame runs so the pipe keeps moving left.
			if (Cat().localPosition.y < (top + bottom) / 2 - 40) Scene.Tap(360, 1000); else game.Frames(1);
		}
		// Once the pipe is passed no more taps are sent, so the cat falls; the 300-frame bound
		// covers that fall and the crash.
		game.Until(() => Scene.ActivePanels().Contains("flappy_result"), 300);
	}

	[Fact]
	public void Boot_shows_play_with_ready_popup()
	{
		using (Game game = new Game())
		{
			// Only the state is waited for, not the profile, so the ready popup and the ad call
			// are checked as soon as play begins.
			game.Until(() => Backbone.StateManager.get_instance().main_state is flappy_play);
			Assert.Contains("flappy_ready", Scene.ActivePanels());
			Assert.True(game.Logged("[java] com.dalbelor.admob.PMAdUtil.displayAds()"));
			game.Until(() => game.Server.Profiles.Count == 1);
			Assert.True(game.Shows("label \"Tap to start\""));
			// An atlas name that has no resource is expected not to be kept by add_asset.
			PMAssetManager<UIAtlas>.get_instance().add_asset("NoSuchAtlas");
			Assert.False(PMAssetManager<UIAtlas>.get_instance().has_asset("NoSuchAtlas"));
			// Booting is expected to leave nothing in Host.Exceptions.
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void Round_with_one_tap_falls_to_the_ground_and_ends()
	{
		using (Game game = Boot(new Game()))
		{
			// The ground is found by its sprite name so that its x can show the floor scrolling
			// along with the pipes.
			Transform ground = Host.AllObjects().First(o => o.GetComponent<UISprite>() != null && o.GetComponent<UISprite>().spriteName.StartsWith("ground")).transform;
			Scene.Tap(360, 1000);
			// One tap starts the round: the ready popup is gone, the Gifts button is hidden and
			// the jump sound plays.
			Assert.DoesNotContain("flappy_ready", Scene.ActivePanels());
			Assert.False(game.Shows("button \"Gifts\""));
			Assert.True(game.Logged("[audio] play 025838285-game-jump-sound-effect-3"));
			// Positions before ten frames: after them the jump must have lifted the cat, while the
			// pipe and the ground must have moved left.
			float pipe = NextPipe()[0].localPosition.x, ground_x = ground.localPosition.x, cat = Cat().localPosition.y;
			game.Frames(10);
			Assert.True(Cat().localPosition.y > cat);
			Assert.True(NextPipe()[0].localPosition.x < pipe && ground.localPosition.x < ground_x);
			// With no further taps the cat falls, and the result popup must show within 120
			// frames.
			game.Until(() => Scene.ActivePanels().Contains("flappy_result"), 120);
			Assert.True(game.Logged("[audio] play 008732443-comedycrash"));
			// After the crash the cat is expected to have fallen far below the play area.
			Assert.True(Cat().localPosition.y < -1000);
			// The server gets one result: no pipe was passed, so the score is 0, and the single
			// start tap counts as tap_count 1.
			game.Until(() => game.Server.Results.Count == 1);
			Assert.Equal(0, game.Server.Results[0].score);
			Assert.Equal(1, game.Server.Results[0].tap_count);
			// 0 ties the fresh best of 0: not shown as new.
			Assert.True(game.Shows("label \"best\""));
			Assert.False(game.Shows("best: NEW!"));
			Assert.True(game.Shows("sprite medal_background"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void Round_kept_in_the_gap_scores_by_passing_a_pipe()
	{
		// Seed 7 fixes the random gaps so that ScoreAndCrash passes the first pipe the same way on
		// every run.
		UnityEngine.Random.InitState(7);
		using (Game game = Boot(new Game()))
		{
			ScoreAndCrash(game);
			Assert.True(game.Logged("[audio] play 010706375-cat-meow-2"));
			// More than one jump sound shows that the steering taps reached the game, not only the
			// start tap.
			Assert.True(Count("[audio] play 025838285-game-jump-sound-effect-3") > 1);
			game.Until(() => game.Server.Results.Count == 1);
			Assert.True(game.Server.Results[0].score >= 1);
			// The latest score kept in the user data must equal the score that was sent.
			Assert.Equal(game.Server.Results[0].score, DataManager.get_instance().user.latest_score);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void Result_shows_score_best_and_medal_and_keeps_the_best_across_restarts()
	{
		UnityEngine.Random.InitState(7);
		using (Game game = Boot(new Game()))
		{
			ScoreAndCrash(game);
			game.Until(() => game.Server.Results.Count == 1);
			int score = game.Server.Results[0].score;
			Assert.True(score >= 1);
			// 130 frames let the result popup finish showing its score and best before the labels
			// are read.
			game.Frames(130);
			Assert.True(game.Shows("label \"best: NEW!\""));
			// On a new best two labels carry the score: the round score and the best, which now
			// equals it.
			Assert.Equal(2, game.Screen().Count(l => l.StartsWith("label \"" + score + "\"")));
			// This relies on the seeded run scoring below 10, which gives the food_0 medal
			// according to the thresholds in RuleTests.
			Assert.True(game.Shows("sprite food_0"));
			// The saved file must not show the field name in plain text, yet loading it back still
			// yields the new best score.
			string file = File.ReadAllText(Path.Combine(game.Data, "UserData.txt"));
			Assert.DoesNotContain("best_score", file);
			Assert.Equal(score, user_manager.get_instance().load_from_file<FlappyUser>().best_score);

			// Reseeding with the same server and data folder replays the first round exactly, as a
			// second launch on the same device.
			UnityEngine.Random.InitState(7);
			using (Game again = Boot(new Game("your_main", game.Server, game.Data)))
			{
				// The best score comes back from the saved data before any round is played.
				Assert.Equal(score, DataManager.get_instance().user.best_score);
				ScoreAndCrash(again);
				again.Until(() => game.Server.Results.Count == 2);
				// The same score again ties the best: not new.
				Assert.Equal(score, game.Server.Results[1].score);
				Assert.True(again.Shows("label \"best\""));
				Assert.False(again.Shows("best: NEW!"));
			}
		}
	}

	[Fact]
	public void Result_popup_shares_rates_advertises_and_restarts()
	{
		UnityEngine.Random.InitState(7);
		using (Game game = Boot(new Game()))
		{
			ScoreAndCrash(game);
			game.Until(() => game.Server.Results.Count == 1);
			string score = game.Server.Results[0].score.ToString();
			game.Tap("Share");
			// The share line must contain the score between spaces and no leftover "XXX"
			// placeholder, and it must end with the fixed download link and tag.
			lock (Host.Lines) Assert.Contains(Host.Lines, l => l.StartsWith("[share] twitter ") && l.Contains(" " + score + " ") && !l.Contains("XXX") && l.EndsWith(" https://nyankojump.example/download #soranyanko"));
			game.Tap("Rate");
			Assert.True(game.Logged("[url] https://nyankojump.example/rate"));
			game.Tap("More games");
			// More games is confirmed through the server's log table rather than the local log.
			game.Until(() => game.Server.Logs.Contains((User, "on_advertisement")));
			game.Tap("Retry");
			// Retry goes back to the ready popup and closes the result popup without leaving play.
			game.Until(() => Scene.ActivePanels().Contains("flappy_ready"), 60);
			Assert.DoesNotContain("flappy_result", Scene.ActivePanels());
			Scene.Tap(360, 1000);
			Assert.DoesNotContain("flappy_ready", Scene.ActivePanels());
			game.Until(() => Scene.ActivePanels().Contains("flappy_result"), 120);
			game.Until(() => game.Server.Results.Count == 2);
			// Only the start tap of the new round is counted, so tap_count begins again for each
			// round.
			Assert.Equal(1, game.Server.Results[1].tap_count);
		}
	}

	[Fact]
	public void Vouchers_are_listed_exchanged_and_counted_in_the_status()
	{
		using (Game game = new Game())
		{
			// Three vouchers for this user, one of them already exchanged. They are added before
			// Boot, so they exist when the game first asks the server.
			game.Server.Vouchers.Add(new Voucher { voucher_id = 101, model_name = "FlappyBronze", amount = 1, reason_name = "score 12", username = User });
			game.Server.Vouchers.Add(new Voucher { voucher_id = 102, model_name = "FlappyFish", amount = 1, reason_name = "score 3", username = User });
			game.Server.Vouchers.Add(new Voucher { voucher_id = 103, model_name = "FlappyGold", amount = 1, reason_name = "score 120", username = User, exchanged = true });
			Boot(game);
			// Status labels are matched by text and screen position, because several of them show
			// small numbers; the "2" at 340,190 must disappear once the vouchers are received.
			game.Until(() => game.Shows("label \"2\" at 340,190"), 120);
			game.Until(() => game.Shows("label \"1\" at 630,"), 120);
			Assert.True(game.Shows("label \"0\" at 270,"));
			Open(game, "Gifts", "flappy_voucher_list");
			// Only the two unexchanged vouchers are listed, each with "+ 1"; the exchanged
			// voucher's reason does not appear.
			game.Until(() => game.Screen().Count(l => l.StartsWith("label \"+ 1\"")) == 2, 120);
			Assert.False(game.Shows("score 120"));
			game.Tap("Receive all");
			// The Back button is hidden while the vouchers are received, and the screen returns to
			// play on its own.
			Assert.False(game.Shows("button \"Back\""));
			game.Until(() => Scene.ActivePanels().Contains("flappy_play"), 120);
			Assert.True(game.Logged("[audio] play applause_small_02"));
			Assert.True(game.Server.Vouchers.All(v => v.exchanged));
			// After receiving, the labels at 270, 90 and 630 each read 1, and the earlier "2" is
			// gone.
			game.Until(() => game.Shows("label \"1\" at 270,"), 120);
			Assert.True(game.Shows("label \"1\" at 90,"));
			Assert.True(game.Shows("label \"1\" at 630,"));
			Assert.False(game.Shows("label \"2\" at 340,190"));
		}
	}

	[Fact]
	public void Voucher_list_without_vouchers_hides_receive_all()
	{
		using (Game game = Boot(new Game()))
		{
			Open(game, "Gifts", "flappy_voucher_list");
			// Sixty frames give an empty list time to load before the test checks that Receive all
			// is absent.
			game.Frames(60);
			Assert.True(game.Shows("button \"Back\""));
			Assert.False(game.Shows("button \"Receive all\""));
			Open(game, "Back", "flappy_play");
		}
	}

	[Fact]
	public void Menu_links_each_default_screen_and_back()
	{
		using (Game game = Boot(new Game()))
		{
			Open(game, "Menu", "flappy_top");
			// Each row holds the caption to tap, the panel expected, and the title expected
			// centred at 360,60.
			foreach (string[] link in new[] {
				new[] { "Settings", "pm_settings", "Settings" }, new[] { "Notifications", "pm_notification_list", "Notifications" },
				new[] { "Feedback", "pm_feedback_send_message", "Feedback" }, new[] { "About", "pm_about", "About" } })
			{
				Open(game, link[0], link[1]);
				Assert.True(game.Shows("label \"" + link[2] + "\" at 360,60"));
				Open(game, "Back", "flappy_top");
			}
			Open(game, "Gifts", "flappy_voucher_list");
			Open(game, "Back", "flappy_play");
			Open(game, "Menu", "flappy_top");
			Open(game, "Play", "flappy_play");
			// Play from the menu must come back to the ready popup, not straight into a round.
			Assert.Contains("flappy_ready", Scene.ActivePanels());
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void Settings_toggle_music_and_quit()
	{
		using (Game game = Boot(new Game()))
		{
			Open(game, "Menu", "flappy_top");
			Open(game, "Settings", "pm_settings");
			const string music = "034372768-intro-12-loop-version-alt-mix";
			// Plays of the menu track are counted first, so that switching the music back on can
			// be checked as exactly one new play.
			int plays = Count("[audio] play " + music);
			game.Tap("Music");
			game.Frames(2);
			Assert.True(game.Logged("[audio] stop " + music));
			Assert.True(game.Shows("sprite icon_sound_off"));
			Assert.False(DataManager.get_instance().user.settings.First(s => s.name == "music").enabled);
			// Music stays off on the next screens.
			int play_music = Count("[audio] play 034372453");
			Open(game, "Back", "flappy_top");
			Open(game, "Play", "flappy_play");
			// The play screen must not start its own track while the music setting is off.
			Assert.Equal(play_music, Count("[audio] play 034372453"));
			Open(game, "Menu", "flappy_top");
			Open(game, "Settings", "pm_settings");
			game.Tap("Music");
			game.Frames(2);
			Assert.Equal(plays + 1, Count("[audio] play " + music));
			Assert.True(game.Shows("sprite icon_sound_on"));
			game.Tap("Quit");
			// Quit is checked both through the host flag and through the log line.
			Assert.True(Host.QuitRequested);
			Assert.True(game.Logged("[quit]"));
		}
	}

	[Fact]
	public void Feedback_is_typed_sent_thanked_and_cleared()
	{
		using (Game game = Boot(new Game()))
		{
			Open(game, "Menu", "flappy_top");
			Open(game, "Feedback", "pm_feedback_send_message");
			// The text field's button has an empty caption, so Tap("") picks the first button
			// whose caption is exactly empty.
			game.Tap("");
			Assert.True(UICamera.Type("Lovely cat game"));
			// Typed text is stored straight into the user data before it is sent.
			Assert.Equal("Lovely cat game", DataManager.get_instance().user.feedback_message);
			Open(game, "Send", "pm_feedback_thankyou");
			Assert.True(game.Shows("label \"Thank you for your feedback!\""));
			Assert.Contains("Lovely cat game", game.Server.Feedback.Single()["body"]);
			Open(game, "OK", "flappy_play");
			// After OK the stored message is emptied, so the next visit starts blank.
			Assert.Equal(string.Empty, DataManager.get_instance().user.feedback_message);
		}
	}

	[Fact]
	public void Notifications_are_listed_and_opening_one_marks_it_read()
	{
		using (Game game = Boot(new Game()))
		{
			Open(game, "Menu", "flappy_top");
			Open(game, "Notifications", "pm_notification_list");
			game.Until(() => game.Shows("button \"A gift for you\""), 120);
			Assert.True(game.Shows("button \"Welcome\"") && game.Shows("button \"Medals\""));
			Open(game, "Medals", "pm_notification_show_message");
			// Opening the broadcast message marks id 2 as read for this user on the server.
			game.Until(() => game.Server.BroadcastReads.Contains((User, 2)), 120);
			Assert.True(game.Shows("label \"Medals\""));
			Assert.True(game.Shows("Score 10, 30, 100 or 1000"));
			// on_list lines are counted before going back; returning must reload the list, which
			// shows up as at least three new lines, one for each listed message.
			int rows = Count("on_list");
			Open(game, "Back", "pm_notification_list");
			game.Until(() => Count("on_list") >= rows + 3, 120);
			Open(game, "A gift for you", "pm_notification_show_message");
			game.Until(() => game.Server.MessageUpdates.ContainsKey((User, 1)), 120);
			// The read flag is compared ignoring case.
			Assert.Equal("true", game.Server.MessageUpdates[(User, 1)]["read"], true);
			Assert.True(game.Shows("Play a round and open your gift box"));
		}
	}

	[Fact]
	public void About_review_opens_the_store()
	{
		using (Game game = Boot(new Game()))
		{
			Open(game, "Menu", "flappy_top");
			Open(game, "About", "pm_about");
			game.Tap("Review");
			Assert.True(game.Logged("[url] http://www.amazon.com/gp/mas/dl/android?p=com.evdavik.nyankojump"));
		}
	}

	[Fact]
	public void Account_is_created_once_and_later_runs_log_in()
	{
		using (Game game = Boot(new Game()))
		{
			// The first boot creates exactly one server account, named by User.
			Assert.Equal(new[] { User }, game.Server.Users.Keys);
			int sessions = game.Server.Sessions.Count;
			using (Game again = new Game("your_main", game.Server, game.Data))
			{
				// A second Game on the same server and data folder must open a new session and
				// reach play by logging in, so the account count stays at one.
				again.Until(() => game.Server.Sessions.Count > sessions && Main is flappy_play);
				again.Frames(30);
				Assert.False(again.Logged("login failed"));
				Assert.Single(game.Server.Users);
			}
		}
	}

	[Fact]
	public void User_data_round_trips_through_the_server_and_users_are_listed()
	{
		using (Game game = Boot(new Game()))
		{
			FlappyUser user = DataManager.get_instance().user;
			// A recognisable best score of 42 is set, so every trip below can be checked against
			// it.
			user.best_score = 42;
			string saved = null, loaded = null, users = null;
			user_manager.get_instance().save_to_server(user.to_json_string(), r => saved = r);
			game.Until(() => saved != null, 120);
			// The server keeps the exact JSON text under "contents".
			Assert.Equal(user.to_json_string(), game.Server.UserData[User]["contents"]);
			user_manager.get_instance().load_from_server(r => loaded = r);
			game.Until(() => loaded != null, 120);
			Assert.Equal(42, simple_json.JsonFill.create<FlappyUser>(loaded).best_score);
			user_manager.get_instance().get_users(r => users = r);
			game.Until(() => users != null, 120);
			Assert.Contains(User, users);

			// The data is saved locally and the server's sessions are cleared before
			// flappy_start.load_from_server runs.
			user.save();
			game.Server.Sessions.Clear();
			((flappy_start)Backbone.StateManager.get_instance().get_state("flappy_start")).load_from_server();
			// The load is treated as finished when the communicator object has gone; the local
			// file must still hold 42.
			game.Until(() => GameObject.Find("backbone_communicator") == null, 120);
			Assert.Equal(42, user_manager.get_instance().load_from_file<FlappyUser>().best_score);
		}
	}

	[Fact]
	public void Corrupted_user_file_is_reported_and_a_fresh_user_plays()
	{
		// The data folder is made here so that a bad UserData.txt is in place before the game
		// starts.
		string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "UserData.txt"), "not a saved user");
		// Passing a null server makes Game create and start its own.
		using (Game game = Boot(new Game("your_main", null, data)))
		{
			Assert.Equal(0, DataManager.get_instance().user.best_score);
			Assert.Contains("flappy_ready", Scene.ActivePanels());
			// The failed load is reported to the server with this exact message.
			game.Until(() => game.Server.Reports.Any(r => r["message"] == "user_manager.load_from_file() is failed (error)"), 120);
		}
	}
}
