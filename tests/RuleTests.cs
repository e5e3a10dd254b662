/*
 * Unit tests for framework pieces. Each test starts either from Game.Fresh, which clears the
 * singletons, or from a booted Game when objects need the running scene. They check the behaviour
 * that callers rely on: layout cell math, dotted-path model access, observer and element binding,
 * state history, stage and medal rules, pipe gaps, flicks, the timer, JSON filling, communicator
 * retries, account creation and the encrypted user file. Private seeds and locks are reached by
 * reflection, so cases can be set up directly instead of waiting on randomness.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backbone;
using simple_json;
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>
	/// Instance, non-public binding, used to read and write private fields.
	/// </summary>
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>
	/// If the field name is wrong, GetField returns null and SetValue throws, which fails the test.
	/// </summary>
	static void SetPrivate(object o, string field, object v) { o.GetType().GetField(field, Private).SetValue(o, v); }

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		return PMManager.get_instance().get_child_object(parent, name).GetComponent<T>();
	}

	/// <summary>
	/// Compares x, y, width and height within 0.001, because layout math is done in floats.
	/// </summary>
	static void Near(Rect r, float x, float y, float w, float h)
	{
		Assert.Equal(new[] { x, y, w, h }, new[] { r.x, r.y, r.width, r.height }, (a, b) => Math.Abs(a - b) < 0.001f);
	}

	[Fact]
	public void Layout_evaluate_offsets_ratios_and_absolute_sizes()
	{
		Game.Fresh();
		PMLayout l = new PMLayout { width = 300, height = 200, num_column = 3, num_row = 2 };
		// A 300x200 grid of 3 columns and 2 rows has 100x100 cells. Index 5 is row 1, column 2, so
		// the cell is at x 200, y 100.
		Near(l.evaluate(5, new PMElement()), 200, 100, 100, 100);

		l.offsets = new List<float> { 10, 10, 10, 10 };
		// Four offsets of 10 shrink the cell to 80x80 and move x to 190; a single offset of 5 is
		// expected to give the same result.
		Near(l.evaluate(5, new PMElement()), 190, 100, 80, 80);
		l.offsets = new List<float> { 5 };
		Near(l.evaluate(5, new PMElement()), 190, 100, 80, 80);

		l.column_ratios = new List<float> { 20, 30, 50 };
		l.row_ratios = new List<float> { 25, 75 };
		// Ratios are shares of the size: columns 60, 90 and 150 wide, rows 50 and 150 high. With
		// the offsets still set, cell 5 is expected at 150,60 with size 120x120.
		Near(l.evaluate(5, new PMElement()), 150, 60, 120, 120);
		l.column_ratios = new List<float> { 50 };
		// A single column ratio is expected to give cell 1 at 110,20 with size 80x40.
		Near(l.evaluate(1, new PMElement()), 110, 20, 80, 40);

		try
		{
			// On a 1920x1080 screen the absolute sizes scale by the aspect ratio: width is
			// 200*1920/1080 and height is 300*1080/1920. The finally block restores the 720x1280
			// screen that the other tests assume.
			Host.SetScreen(1920, 1080);
			Rect r = l.evaluate(0, new PMElement { absolute_width = 1, absolute_height_based_on_width = 1 });
			Assert.Equal(200f * 1920 / 1080, r.width, 3);
			Assert.Equal(300f * 1080 / 1920, r.height, 3);
		}
		finally { Host.SetScreen(720, 1280); }
	}

	[Fact]
	public void Model_manager_paths_get_and_set()
	{
		Game.Fresh();
		PMModelManager pmm = PMModelManager.get_instance();
		PMLayout screen = new PMLayout { name = "L" };
		screen.children.Add(new PMElement { label_text = "a" });
		pmm.assign_to_bindable_data("screen", screen);

		// Paths are dot-separated field names, with list indexes as plain numbers.
		Assert.Same(screen.children[0], pmm.get_bindable_data("screen.children.0"));
		Assert.Equal("a", pmm.get_bindable_data("screen.children.0.label_text"));
		// enabled_color index 3 holds the default alpha of 1.
		Assert.Equal(1f, pmm.get_bindable_data("screen.enabled_color.3"));
		// An index out of range, an unknown field or an unknown root all give null rather than
		// throwing.
		Assert.Null(pmm.get_bindable_data("screen.children.1"));
		Assert.Null(pmm.get_bindable_data("screen.no_field"));
		Assert.Null(pmm.get_bindable_data("nothing.name"));
		// A dotted key given to assign is read back unchanged through get.
		pmm.assign_to_bindable_data("screen.name", "exact");
		Assert.Equal("exact", pmm.get_bindable_data("screen.name"));

		pmm.set_bindable_data("screen.children.0.label_text", "b");
		Assert.Equal("b", ((PMElement)screen.children[0]).label_text);
		pmm.set_bindable_data("screen.enabled_color.0", 0.5f);
		Assert.Equal(0.5f, screen.enabled_color[0]);

		// set only changes keys that already exist: on a new key it stores nothing, while after
		// assign it replaces the value.
		pmm.set_bindable_data("fresh", 1);
		Assert.Null(pmm.get_bindable_data("fresh"));
		pmm.assign_to_bindable_data("present", 1);
		pmm.set_bindable_data("present", 2);
		Assert.Equal(2, pmm.get_bindable_data("present"));

		PMLayout inner = new PMLayout();
		inner.children.Add(new PMElement { label_text = "inner" });
		screen.children.Add(inner);
		Assert.Same(inner.children[0], pmm.get_bindable_data("screen.children.1.children.0"));
		List<PMComponent> rows = new List<PMComponent>();
		// Setting a list path replaces the list object itself, so the layout then holds this same
		// instance.
		pmm.set_bindable_data("screen.children.1.children", rows);
		Assert.Same(rows, inner.children);
	}

	/// <summary>
	/// An observer that counts its calls and removes itself from the model manager inside its own
	/// notify.
	/// </summary>
	class Leaver : PMObserver
	{
		public int notified;
		public override void notify(string updated_key = "") { notified++; PMModelManager.get_instance().remove_observer(this); }
	}

	[Fact]
	public void Observer_leaving_while_notified_lets_the_rest_be_notified()
	{
		Game.Fresh();
		// Adding the component is relied on to register each observer, since nothing else
		// registers them here.
		Leaver first = new GameObject("first").AddComponent<Leaver>();
		Leaver second = new GameObject("second").AddComponent<Leaver>();
		PMModelManager.get_instance().assign_and_notify_bindable_data("k", 1);
		PMModelManager.get_instance().assign_and_notify_bindable_data("k", 2);
		// Each observer is notified once: a removal during notify must not skip the other
		// observer, and the second assign reaches neither.
		Assert.Equal(new[] { 1, 1 }, new[] { first.notified, second.notified });
	}

	static GameObject BuildElement(PMElement e)
	{
		// The element needs a parent object to act as its layout, and update_element must attach a
		// PMElementObserver for the bindings to work.
		GameObject layout = new GameObject("layout");
		GameObject go = new GameObject("element");
		go.transform.parent = layout.transform;
		PMManager.get_instance().update_element(e, go);
		Assert.NotNull(go.GetComponent<PMElementObserver>());
		return go;
	}

	[Fact]
	public void Element_observer_assigns_by_value_type()
	{
		Game.Fresh();
		PMModelManager pmm = PMModelManager.get_instance();
		// Each element binds its own key; the value's type and bind_data_assignment decide what
		// changes.
		GameObject label = BuildElement(new PMElement { bind_data = "k_label", button = false });
		GameObject sprite = BuildElement(new PMElement { bind_data = "k_field", bind_data_assignment = "background_sprite" });
		GameObject number = BuildElement(new PMElement { bind_data = "k_int", button = false });
		GameObject badge = BuildElement(new PMElement { bind_data = "k_badge", bind_data_assignment = "badge_count", badge = true, button = false });
		GameObject check = BuildElement(new PMElement { bind_data = "k_check", checkbox = true });
		GameObject button = BuildElement(new PMElement { bind_data = "k_button" });
		GameObject slider = BuildElement(new PMElement { bind_data = "k_slider", bind_data_assignment = "badge_count", slider = true, button = false });

		pmm.assign_and_notify_bindable_data("k_label", "hello");
		Assert.Equal("hello", Child<UILabel>(label, "_label").text);
		// A notify for another key leaves the label as it was.
		pmm.assign_and_notify_bindable_data("other", "x");
		Assert.Equal("hello", Child<UILabel>(label, "_label").text);

		// A string with bind_data_assignment goes to that field, here the background sprite, and
		// the label text stays empty.
		pmm.assign_and_notify_bindable_data("k_field", "icon_button_blue");
		Assert.Equal("icon_button_blue", Child<UISprite>(sprite, "_background").spriteName);
		Assert.Equal("", sprite.GetComponent<PMElementObserver>().element.label_text);

		// Numbers are shown as text, and on the badge label when they are assigned to badge_count.
		pmm.assign_and_notify_bindable_data("k_int", 42);
		Assert.Equal("42", Child<UILabel>(number, "_label").text);
		pmm.assign_and_notify_bindable_data("k_badge", 5);
		Assert.Equal("5", Child<UILabel>(badge, "_badge_label").text);

		// A bool sets checked on a checkbox but leaves it a button; on a plain button it turns off
		// both button and button_enabled.
		pmm.assign_and_notify_bindable_data("k_check", false);
		Assert.False(check.GetComponent<PMElementObserver>().element.checkbox_checked);
		Assert.True(check.GetComponent<PMElementObserver>().element.button);
		pmm.assign_and_notify_bindable_data("k_button", false);
		Assert.False(button.GetComponent<PMElementObserver>().element.button);
		Assert.False(button.GetComponent<PMElementObserver>().element.button_enabled);

		// A float on a slider sets sliderValue and leaves badge_count and the label untouched.
		pmm.assign_and_notify_bindable_data("k_slider", 0.75f);
		Assert.Equal(0.75f, slider.GetComponent<UISlider>().sliderValue);
		Assert.Equal(0, slider.GetComponent<PMElementObserver>().element.badge_count);
		Assert.Equal("", slider.GetComponent<PMElementObserver>().element.label_text);
	}

	[Fact]
	public void Layout_rebuilt_keeps_its_background_and_scroll_bar_and_places_the_icon()
	{
		Game.Fresh();
		PMManager pm = PMManager.get_instance();
		GameObject panel = new GameObject("panel");
		GameObject go = new GameObject("layout");
		go.transform.parent = panel.transform;
		PMElement row = new PMElement { label_text = "row", icon = true, icon_sprite = "icon_person", icon_layout = "top" };
		PMLayout l = new PMLayout { y = 100, width = 400, height = 300, scrollable = true, scrollable_scroll_bar = true, background = true, background_sprite = "icon_button_grey" };
		l.children.Add(row);
		// Updating twice checks that a rebuild keeps the background and the scroll bar.
		pm.update_layout(l, go);
		pm.update_layout(l, go);
		Host.Frame();

		Assert.NotNull(pm.get_child_object(go, "_background"));
		// The scroll bar is placed under the panel at x 385 and at the layout's y negated.
		Assert.Equal(new Vector3(385, -100, 0), pm.get_child_object(panel, "_scroll_bar_object").transform.localPosition);
		GameObject element = pm.get_child_object(go, "PMElement0");
		// icon_layout "top" puts the icon half a label size above the centre, at the icon depth.
		Assert.Equal(new Vector3(0, row.label_size / 2, row.icon_depth), pm.get_child_object(element, "_icon").transform.localPosition);
		Assert.Equal(new Vector3(185, -150, 0), element.transform.localPosition);
	}

	[Fact]
	public void Localizer_replaces_every_key_and_marks_missing_ones()
	{
		Game.Fresh();
		LocalizerNGUI loc = LocalizerNGUI.get_instance();
		loc.add_dictionary_from_resources("English");
		loc.set_language_code("English");
		// The store key is looked up with a platform suffix, so the entry is added under "store_"
		// plus the platform name.
		loc.add_to_dictionary("English", "store_" + SystemInfoUnity.get_platform(), "App Store");

		GameObject parent = new GameObject("p");
		UILabel two = parent.AddComponent<UILabel>();
		two.text = "{{flappy.gifts}} / {{flappy.menu}}";
		GameObject child = new GameObject("c");
		child.transform.parent = parent.transform;
		UILabel other = child.AddComponent<UILabel>();
		other.text = "{{nope}} {{store}}";
		// localize also walks child objects, so the child label is translated too.
		loc.localize(parent);

		Assert.Equal("Gifts / Menu", two.text);
		// Every {{key}} in one string is replaced, and unknown keys become "(N/A)".
		Assert.Equal("(N/A) App Store", other.text);

		loc.add_font("English", new GameObject("font").AddComponent<UIFont>());
		loc.set_language_code("English");
		// With the third argument false the font stays null; with it true and a font passed, that
		// font is used.
		loc.localize(parent, true, false);
		Assert.Null(other.font);
		UIFont chosen = new GameObject("chosen").AddComponent<UIFont>();
		loc.localize(parent, true, true, chosen);
		Assert.Same(chosen, other.font);
	}

	[Fact]
	public void State_manager_history_navigate_back_and_previous()
	{
		Game.Fresh();
		StateManager sm = StateManager.get_instance();
		// init runs before any state is added.
		sm.init();
		Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
		foreach (string n in new[] { "A", "B", "C" })
		{
			panels[n] = new GameObject(n);
			sm.add_state(n, new State { view = new ViewUnity(panels[n]) });
		}
		// Lists the names of the active panels, so a single letter means only that panel is
		// visible.
		Func<string> shown = () => string.Concat(panels.Where(p => p.Value.activeSelf).Select(p => p.Key));

		sm.navigate("A"); sm.navigate("B"); sm.navigate("C");
		Assert.Equal("C", shown());
		Assert.Same(sm.get_state("C"), sm.main_state);
		// An unknown name leaves the current state unchanged.
		sm.navigate("unknown");
		Assert.Same(sm.get_state("C"), sm.main_state);

		sm.back();
		Assert.Equal("B", shown());
		sm.back();
		Assert.Equal("A", shown());
		// Back with no earlier entry keeps A as the main state.
		sm.back();
		Assert.Same(sm.get_state("A"), sm.main_state);

		// goto_next_panel switches from A to C and returns the new state; back then returns to A.
		Assert.Same(sm.get_state("C"), sm.goto_next_panel("A", "C", false));
		Assert.Equal("C", shown());
		sm.back();
		Assert.Equal("A", shown());

		sm.navigate("B");
		// get_previous returns the name before the current one and takes it off the history, so
		// the second call, on an empty history, throws InvalidOperationException.
		Assert.Equal("A", sm.get_previous());
		Assert.Throws<InvalidOperationException>(() => sm.get_previous());
	}

	/// <summary>
	/// Waits only for the play state, not for login, for tests that just need the scene running.
	/// </summary>
	static Game BootPlay()
	{
		Game game = new Game();
		game.Until(() => StateManager.get_instance().main_state is flappy_play);
		return game;
	}

	[Fact]
	public void Stage_seed_sets_postfix_and_level_and_character_level_follows()
	{
		using (Game game = BootPlay())
		{
			FlappyStage stage = new FlappyStage();
			Assert.Equal(stage.get_postfix(), stage.sprite_postfix);
			// Each tuple holds a seed, the expected postfix and the expected level: 0 to 65 gives
			// day and level 0, 66 to 90 gives night and level 2, and 91 to 99 gives sunset and
			// level 1.
			foreach (var c in new[] { (0, "", 0), (65, "", 0), (66, "_night", 2), (90, "_night", 2), (91, "_sunset", 1), (99, "_sunset", 1) })
			{
				SetPrivate(stage, "seed", c.Item1);
				Assert.Equal(c.Item2, stage.get_postfix());
				Assert.Equal(c.Item3, stage.get_level_id());
			}

			FlappyCharacter cat = new FlappyCharacter(stage);
			// Each tuple holds a cat seed, the stage postfix and the expected level; for example,
			// seed 91 gives 2 by day or at sunset, and 3 at night.
			foreach (var c in new[] { (50, "", 0), (51, "", 1), (80, "", 1), (81, "_night", 2), (91, "", 2), (91, "_sunset", 2), (91, "_night", 3) })
			{
				SetPrivate(cat, "seed", c.Item1);
				stage.sprite_postfix = c.Item2;
				Assert.Equal(c.Item3, cat.get_level_id());
			}
			Assert.Equal("character_black", cat.get_sprite_name());
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void Medal_icon_by_score_thresholds()
	{
		Game.Fresh();
		// The key is a score and the value the medal sprite expected at that score.
		var expected = new Dictionary<int, string> { [0] = "medal_background", [1] = "food_0", [10] = "medal_bronze", [30] = "medal_silver", [100] = "medal_gold", [1000] = "medal_platinum" };
		foreach (var e in expected)
		{
			PMLayout cell = (PMLayout)new FlappyMedal { amount = e.Key }.convert(null);
			PMElement icon = (PMElement)cell.children[1].children[0];
			Assert.Equal(e.Value, icon.icon_sprite);
			// The icon is 120 for a score of 1 and 180 otherwise; the label size is 48 for a score
			// of 0 and 96 otherwise.
			Assert.Equal(e.Key == 1 ? 120f : 180f, icon.icon_size[0]);
			Assert.Equal(e.Key == 0 ? 48f : 96f, ((PMElement)cell.children[0]).label_size);
		}
	}

	[Fact]
	public void Pipe_gap_narrows_with_score_and_is_clamped_at_350()
	{
		using (Game game = BootPlay())
		{
			// The gap runs from the lower edge of the top body to the upper edge of the bottom
			// body.
			Func<FlappyPipe, float> gap = p =>
			{
				FlappyObstacle top = (FlappyObstacle)typeof(FlappyPipe).GetField("top", Private).GetValue(p);
				FlappyObstacle bottom = (FlappyObstacle)typeof(FlappyPipe).GetField("bottom", Private).GetValue(p);
				float topY = top.body_object.transform.localPosition.y, bottomY = bottom.body_object.transform.localPosition.y;
				return (topY - top.height / 2) - (bottomY + bottom.height / 2);
			};
			UnityEngine.Random.InitState(7);
			FlappyStage stage = new FlappyStage();
			// Over twenty random pipes, a score of 10 gives a gap from 350 to 499, and a score of
			// 100 gives exactly the floor of 350.
			for (int i = 0; i < 20; i++)
			{
				stage.score = 10;
				float g = gap(new FlappyPipe(stage, 1000));
				Assert.InRange(g, 350f, 499f);
				stage.score = 100;
				Assert.Equal(350f, gap(new FlappyPipe(stage, 1000)), 3);
			}
		}
	}

	[Fact]
	public void Flick_direction_angle_and_duration()
	{
		Game.Fresh();
		Flick flick = new Flick();
		List<Flick.FlickDirection> got = new List<Flick.FlickDirection>();
		flick.register_callback((d, from, to) => got.Add(d));
		// Builds a release touch that starts at (100,100) and ends moved by dx,dy, with t as its
		// duration argument.
		Func<float, float, float, bool> release = (dx, dy, t) =>
			flick.Execute(new TouchData(new Vector3(100, 100, 0), new Vector3(100 + dx, 100 + dy, 0), Vector3.zero, t, TouchState.Release, 0));

		// The larger axis decides the direction: (80,10) is Right and (5,80) is Up.
		Assert.True(release(80, 10, 0.1f));
		Assert.True(release(-80, -10, 0.1f));
		Assert.True(release(5, 80, 0.1f));
		Assert.True(release(0, -80, 0.1f));
		Assert.Equal(new[] { Flick.FlickDirection.Right, Flick.FlickDirection.Left, Flick.FlickDirection.Up, Flick.FlickDirection.Down }, got);

		// An equal diagonal is still accepted but adds no direction, so the callback count stays
		// at 4.
		Assert.True(release(60, 60, 0.1f));
		// A touch that is too slow (0.25), too short (1 unit) or a press instead of a release
		// returns false.
		Assert.False(release(80, 0, 0.25f));
		Assert.False(release(1, 0, 0.1f));
		Assert.False(flick.Execute(new TouchData(Vector3.zero, new Vector3(80, 0, 0), Vector3.zero, 0.1f, TouchState.Press, 0)));
		Assert.Equal(4, got.Count);
	}

	/// <summary>
	/// Drives the time manager by hand every 5 ms until done or until maxMs passes. It does not
	/// fail on a timeout, so callers assert afterwards.
	/// </summary>
	static void RunTimer(TimeManager tm, Func<bool> done, int maxMs = 2000)
	{
		var watch = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < maxMs) { Thread.Sleep(5); tm.update(); tm.execute(); }
	}

	[Fact]
	public void Time_manager_fires_by_time_not_insertion_and_only_while_started()
	{
		Game.Fresh();
		TimeManager tm = TimeManager.get_instance();
		List<string> fired = new List<string>();
		// An event added before start does not fire on execute; it fires once the manager is
		// started.
		tm.add_event(0, () => fired.Add("zero"));
		tm.execute();
		Assert.Empty(fired);

		tm.start();
		// "late" is added first, but "early" must fire first, because events fire by time, not by
		// insertion order.
		tm.add_event(400, () => fired.Add("late"));
		tm.add_event(30, () => fired.Add("early"));
		RunTimer(tm, () => fired.Contains("early"));
		Assert.Equal(new[] { "zero", "early" }, fired);
		RunTimer(tm, () => fired.Count == 3);
		Assert.Equal(new[] { "zero", "early", "late" }, fired);

		// While the manager is stopped the pending event is held for 100 ms; it fires after start
		// is called again.
		tm.add_event(20, () => fired.Add("paused"));
		tm.stop();
		RunTimer(tm, () => false, 100);
		Assert.Equal(3, fired.Count);
		tm.start();
		RunTimer(tm, () => fired.Count == 4);
		Assert.Equal("paused", fired.Last());

		var watch = System.Diagnostics.Stopwatch.StartNew();
		tm.add_event(200, () => fired.Add("frequent"));
		while (fired.Count == 4 && watch.ElapsedMilliseconds < 1000)
		{
			// Busy-waits 1.5 ms between updates (Frequency*3/2000 ticks). Frequent small updates
			// must still fire a 200 ms event between 190 and 230 ms, so time does not drift.
			long next = watch.ElapsedTicks + System.Diagnostics.Stopwatch.Frequency * 3 / 2000;
			while (watch.ElapsedTicks < next) { }
			tm.update(); tm.execute();
		}
		Assert.InRange(watch.ElapsedMilliseconds, 190, 230);
	}

	[Fact]
	public void Time_manager_clear_events_drops_pending_ones()
	{
		Game.Fresh();
		TimeManager tm = TimeManager.get_instance();
		List<string> fired = new List<string>();
		tm.start();
		tm.add_event(10, () => fired.Add("a"));
		tm.add_event(20, () => fired.Add("b"));
		// Clearing drops both pending events; only the event added afterwards fires.
		tm.clear_events();
		tm.add_event(40, () => fired.Add("after"));
		RunTimer(tm, () => fired.Count > 0);
		RunTimer(tm, () => false, 60);
		Assert.Equal(new[] { "after" }, fired);
	}

	[Fact]
	public void Json_fill_class_type_defaults_and_malformed_text()
	{
		Game.Fresh();
		// class_type picks the subclass, an entry without it becomes a plain PMComponent, and
		// unknown fields such as "unknown" are ignored.
		PMPanel panel = JsonFill.create<PMPanel>(@"{""name"": ""p"", ""unknown"": 3, ""layout"": {""num_column"": 2, ""children"": [
			{""class_type"": ""PMElement"", ""label_text"": ""hi""},
			{""class_type"": ""PMLayout"", ""num_row"": 3, ""children"": [{""class_type"": ""PMElement""}]},
			{""name"": ""plain""}]}}");
		Assert.Equal("p", panel.name);
		Assert.Equal(2, panel.layout.num_column);
		// Unset fields keep their defaults: num_row 1, button true, Checkmark sprite, full
		// enabled_color and vertical scroll.
		Assert.Equal(1, panel.layout.num_row);
		PMElement el = Assert.IsType<PMElement>(panel.layout.children[0]);
		Assert.Equal("hi", el.label_text);
		Assert.True(el.button);
		Assert.Equal("Checkmark", el.checkbox_sprite);
		Assert.Equal(new List<float> { 1f, 1f, 1f, 1f }, el.enabled_color);
		PMLayout inner = Assert.IsType<PMLayout>(panel.layout.children[1]);
		Assert.Equal(3, inner.num_row);
		Assert.Equal("vertical", inner.scroll_direction);
		Assert.IsType<PMElement>(inner.children[0]);
		Assert.IsType<PMComponent>(panel.layout.children[2]);
		Assert.Empty(panel.layout.children[2].children);

		// A missing value, a trailing comma, a missing separator, trailing text and empty input
		// each throw JsonException.
		foreach (string bad in new[] { "{\"name\": }", "{\"name\": \"p\",}", "[1 2]", "{\"a\": 1} x", "" })
			Assert.Throws<JsonException>(() => JsonFill.create<PMPanel>(bad));

		BoxBase box = new BoxBase { contents = "{\"title\": \"T\"}" };
		// evaluate parses contents into expaned_contents and fills fields missing from it with
		// placeholders; unparseable or null contents give placeholders as well.
		box.evaluate();
		Assert.Equal("T", box.expaned_contents.title);
		Assert.Equal("<boday>", box.expaned_contents.body);
		box.contents = "not json";
		box.evaluate();
		Assert.Equal("<title>", box.expaned_contents.title);
		box.contents = null;
		box.evaluate();
		Assert.Equal("<title>", box.expaned_contents.title);
	}

	[Fact]
	public void Communicator_empty_reply_never_reaches_the_callback()
	{
		using (Game game = new Game("user_test"))
		{
			List<string> replies = new List<string>();
			// A reply with an empty body is not passed to the callback, and the communicator
			// object is left in the scene.
			Assert.True(CommunicatorAsync.post_json(application.endpoint + "api/empty", "", replies.Add));
			game.Until(() => game.Server.Documents.ContainsKey("api/empty"), 120);
			game.Frames(20);
			Assert.Empty(replies);
			Assert.Contains(Host.AllObjects(), o => o.name == "backbone_communicator");

			// A real reply reaches the callback once, and a single communicator object remains.
			Assert.True(CommunicatorAsync.post_json(application.endpoint + "api/full", "{\"a\":1}", replies.Add));
			game.Until(() => replies.Count > 0, 120);
			game.Frames(5);
			Assert.Equal(new[] { "{\"a\":1}" }, replies);
			Assert.Single(Host.AllObjects(), o => o.name == "backbone_communicator");
		}
	}

	[Fact]
	public void Communicator_reply_after_a_retry_reaches_the_callback_once()
	{
		// The static limit is saved so the finally block can restore it for later tests.
		int limit = application.communication_max_elapsed_time_in_seconds;
		using (Game game = new Game("user_test"))
		{
			try
			{
				// A 1 second limit makes the communicator retry while the server is held up.
				application.communication_max_elapsed_time_in_seconds = 1;
				object sync = typeof(GameServer.StandInServer).GetField("sync", Private).GetValue(game.Server);
				Dictionary<string, string> form = new Dictionary<string, string> { ["operation"] = "log", ["username"] = "u", ["key"] = "k" };
				List<string> replies = new List<string>();
				CommunicatorAsync c;
				// Holding the server's private sync lock keeps the first request unanswered until
				// the communicator has retried once.
				Monitor.Enter(sync);
				try
				{
					Assert.True(CommunicatorAsync.post(application.endpoint + "flappy/FlappyLog", form, replies.Add));
					c = CommunicatorAsync.active_communicator;
					game.Until(() => c.tried_count == 1, 90);
					Assert.Empty(replies);
				}
				finally { Monitor.Exit(sync); }
				// After release both attempts reach the server, so Logs has 2 entries, but the
				// callback must see a single "[]" reply and tried_count stays 1.
				game.Until(() => replies.Count > 0 && game.Server.Logs.Count == 2, 60);
				game.Frames(20);
				Assert.Equal(new[] { "[]" }, replies);
				Assert.Equal(1, c.tried_count);
			}
			finally { application.communication_max_elapsed_time_in_seconds = limit; }
		}
	}

	[Fact]
	public void User_manager_creates_the_account_once_and_sends_every_waiting_request()
	{
		using (Game game = new Game("user_test"))
		{
			int calls = 0; string reported = null;
			user_manager um = user_manager.get_instance();
			// Requests made before login are queued; after the account is created each one runs
			// once.
			Assert.True(um.execute(() => calls++));
			Assert.True(um.post("report/", new Dictionary<string, string> { ["message"] = "first" }, r => reported = r));
			Assert.True(um.post("report/", new Dictionary<string, string> { ["message"] = "second" }, r => { }));
			game.Until(() => calls == 1 && reported != null && game.Server.Reports.Count == 2, 300);
			Assert.Equal(new[] { "first", "second" }, game.Server.Reports.Select(r => r["message"]).OrderBy(m => m));
			// Exactly one failed login leads to account creation, and creation itself succeeds.
			lock (Host.Lines) Assert.Single(Host.Lines, l => l.Contains("login failed start create account"));
			Assert.False(game.Logged("account creation failed"));
			string name = SystemInfo.deviceUniqueIdentifier;
			// The account is named by the device id, with the stored value equal to that name's
			// hash.
			Assert.Equal(hash_manager.get_instance().hash(name), game.Server.Users[name]);
			Assert.Single(game.Server.Sessions);

			// Once logged in, execute runs the action at once and opens no new session.
			Assert.True(um.execute(() => calls++));
			Assert.Equal(2, calls);
			game.Frames(10);
			Assert.Equal(2, calls);
			Assert.Single(game.Server.Sessions);
		}
	}

	[Fact]
	public void User_manager_reports_when_account_creation_fails()
	{
		using (Game game = new Game("user_test"))
		{
			// A different stored value for this device makes account creation fail, so the queued
			// call never runs and no session opens.
			game.Server.Users[SystemInfo.deviceUniqueIdentifier] = "another password";
			int calls = 0;
			user_manager.get_instance().execute(() => calls++);
			game.Until(() => game.Logged("account creation failed"), 300);
			game.Frames(10);
			Assert.Equal(0, calls);
			Assert.Empty(game.Server.Sessions);
		}
	}

	[Fact]
	public void User_file_is_encrypted_and_a_foreign_file_fails_to_load()
	{
		using (Game game = new Game("user_test"))
		{
			encrypt_manager em = encrypt_manager.get_instance();
			string text = "{\"best_score\": 12, \"name\": \"ねこ\"}";
			// An encrypt and decrypt round trip must keep non-ASCII text intact.
			Assert.Equal(text, em.decrypt(em.encrypt(text)));

			new FlappyUser { best_score = 42 }.save();
			string file = Path.Combine(game.Data, "UserData.txt");
			// The saved file must not show field names in plain text, yet it loads back to 42.
			Assert.DoesNotContain("best_score", File.ReadAllText(file));
			Assert.Equal(42, user_manager.get_instance().load_from_file<FlappyUser>().best_score);

			File.WriteAllText(file, "{\"best_score\": 7}");
			// With false the plain JSON loads; the default call returns null for the same file and
			// sends a report to the server.
			Assert.Equal(7, user_manager.get_instance().load_from_file<FlappyUser>(false).best_score);
			Assert.Null(user_manager.get_instance().load_from_file<FlappyUser>());
			game.Until(() => game.Server.Reports.Count > 0, 300);
			Assert.Equal("user_manager.load_from_file() is failed (error)", game.Server.Reports[0]["message"]);
		}
	}
}
