/*
 * Schedules callbacks against a millisecond clock that advances only when update is called while
 * started. Each add_event stores a timer_action due at the current clock plus a delay, and execute
 * runs and removes every action whose due time has passed. Callers therefore drive it with update
 * followed by execute. clear_events cancels pending actions by marking them fired. The epoch
 * helpers read the system clock directly and ignore this clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TimeManager 
{
	/// <summary>
	/// These shapes match Unity's Animation.Play and Animation.PlayQueued, so those methods can be
	/// scheduled directly.
	/// </summary>
	public delegate bool ActionPlay(string clip_name);
	public delegate AnimationState ActionPlayQueued(string clip_name, QueueMode queue);
	public delegate void ActionGameObject(GameObject gameobject);
	public delegate void ActionObject(object data);

	List<timer_action> actions = new List<timer_action>();
	long tick_time;
	long tick_time_last;
	long tick_time_duration;
	bool started;
	DateTime origin;
	
	private TimeManager()
	{
		reset ();
	}
	protected static TimeManager instance = null;
	public static TimeManager get_instance()
	{
		if (instance == null)
		{
			instance = new TimeManager();
		}
		return instance;
	}

	public void start()
	{
		started = true;
		// Setting the last tick to now means time spent stopped is never counted.
		tick_time_last = DateTime.UtcNow.Ticks;
	}

	public void stop()
	{
		started = false;
	}

	public void reset()
	{
		tick_time = 0;
		tick_time_duration = 0;
		// Pending events keep their absolute due times, so after a reset they fire that much
		// later.
		tick_time_last = DateTime.UtcNow.Ticks;
	}

	public int now_epoch_milliseconds()
	{
		// These are milliseconds counted from DateTime's zero point, not the Unix epoch. Taking
		// them modulo 1,000,000,000 keeps the value inside int, wrapping about every 11.6 days.
		long epoch = (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) % 1000000000L;
		return (int)epoch;
	}

	public int now_epoch_seconds()
	{
		// Here the modulo wraps only about every 31.7 years. The minute, hour and day helpers
		// divide this same value.
		long epoch = (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond / 1000) % 1000000000L;
		return (int)epoch;
	}

	public int now_epoch_minutes()
	{
		int seconds = now_epoch_seconds ();
		return seconds / 60;
	}

	public int now_epoch_hours()
	{
		int minutes = now_epoch_minutes ();
		return minutes / 60;
	}

	public int now_epoch_days()
	{
		int hours = now_epoch_hours ();
		return hours / 24;
	}

	public string now_string()
	{
		return DateTime.UtcNow.ToLocalTime ().ToShortTimeString ();
	}

	public void update()
	{
		if (started)
		{
			// Whole milliseconds are taken and the remainder is kept for the next call, so no time
			// is lost however often this runs.
			tick_time_duration = (DateTime.UtcNow.Ticks - tick_time_last) / TimeSpan.TicksPerMillisecond;
			tick_time += tick_time_duration;
			// Example: 25,000 ticks since the last call is 2.5 ms, so the clock gains 2 ms and
			// tick_time_last advances 20,000 ticks, carrying 5,000 ticks to the next call.
			tick_time_last += tick_time_duration * TimeSpan.TicksPerMillisecond;
		}
	}

	public void execute()
	{
		// execute after time only
		List<timer_action> temp_list = new List<timer_action> ();
		// The comparison is strict, so an event due at 1500 first fires once tick_time reaches
		// 1501.
		var tobe_executed = actions.Where( ta => ta.fire_time < tick_time);
		foreach (timer_action ta in tobe_executed)
		{
			if (ta.fired == false)
			{
				temp_list.Add(ta);
			}
		}

		// Due actions are collected before any runs, so a callback that adds or clears events does
		// not disturb the enumeration.
		for (int i = 0; i < temp_list.Count; i++)
		{
			temp_list[i].execute();
			actions.Remove(temp_list[i]);
		}
		
	}

	public class timer_action
	{
		public long fire_time;
		public Action action;
		public ActionPlay action_play;
		public ActionPlayQueued action_play_queued;
		public QueueMode action_play_queue;
		public string action_play_name = string.Empty;
		public ActionGameObject action_gameobject;
		public GameObject action_gameobject_object;
		public ActionObject action_object;
		public object action_object_data;
		public bool fired;

		public timer_action(long f, Action a)
		{
			fire_time = f;
			action = a;
			fired = false;
		}

		public timer_action(long f, ActionPlay a, string clip_name)
		{
			fire_time = f;
			action_play = a;
			action_play_name = clip_name;
			fired = false;
		}

		public timer_action(long f, ActionPlayQueued a, string clip_name, QueueMode queue)
		{
			fire_time = f;
			action_play_queued = a;
			action_play_name = clip_name;
			action_play_queue = queue;
			fired = false;
		}

		public timer_action(long f, ActionGameObject a, GameObject gameobject)
		{
			fire_time = f;
			action_gameobject = a;
			action_gameobject_object = gameobject;
			fired = false;
		}

		public timer_action(long f, ActionObject a, object data)
		{
			fire_time = f;
			action_object = a;
			action_object_data = data;
			fired = false;
		}

		/// <summary>
		/// Each constructor sets only one delegate, so only that one runs; fired is set after the
		/// call.
		/// </summary>
		public void execute()
		{
			if (action != null)
			{
				action ();
			}
			if (action_play != null)
			{
				action_play(action_play_name);
			}
			if (action_play_queued != null)
			{
				action_play_queued(action_play_name, action_play_queue);
			}
			if (action_gameobject != null)
			{
				action_gameobject(action_gameobject_object);
			}
			if (action_object != null)
			{
				action_object(action_object_data);
			}
			
			fired = true;
		}
	}

	public void add_event(int time_to_fire, Action action)
	{
		long fire_time = get_fire_time (time_to_fire);
		actions.Add (new timer_action (fire_time, action));
	}

	public void add_event(int time_to_fire, ActionPlay action, string clip_name)
	{
		long fire_time = get_fire_time (time_to_fire);
		actions.Add (new timer_action (fire_time, action, clip_name));
	}

	public void add_event(int time_to_fire, ActionPlayQueued action, string clip_name, QueueMode queue)
	{
		long fire_time = get_fire_time (time_to_fire);
		actions.Add (new timer_action (fire_time, action, clip_name, queue));
	}

	public void add_event(int time_to_fire, ActionGameObject action, GameObject gameobject)
	{
		long fire_time = get_fire_time (time_to_fire);
		actions.Add (new timer_action (fire_time, action, gameobject));
	}

	public void add_event(int time_to_fire, ActionObject action, object data)
	{
		long fire_time = get_fire_time (time_to_fire);
		actions.Add (new timer_action (fire_time, action, data));
	}

	public long get_fire_time(int time_to_fire)
	{
		// The delay is in this clock's milliseconds: at tick_time 1000, a delay of 500 gives a due
		// time of 1500.
		return tick_time + time_to_fire;
	}

	public void clear_events()
	{
		foreach (timer_action ta in actions)
		{
			// Marked actions are skipped by execute and never run.
			ta.fired = true;
		}
	}
}
