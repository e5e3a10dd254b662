/*
 * Holds the app-wide static settings read across the program: naming for the app and server
 * component, the virtual screen size, the startup and error states, the language list, network
 * retry limits, label and background defaults, and the background music path. The layout is a
 * fixed 1280 units tall, and its width follows the device aspect ratio.
 */
using UnityEngine;
using System.Collections.Generic;
using simple_json;
using Backbone;

public class application
{
    static public string name = "com.evdavik.nyankojump";
    static public string server_component_name = "flappy";

    static public string version = "14";
    static public string endpoint = "https://nyankojump-api.example/";

    static public float height = 1280;
    /// <summary>
    /// A 1080 by 1920 screen gives a width of 1280 * 1080 / 1920 = 720; scale_adjustment is the
    /// layout height per device pixel, 1280 / 1920, about 0.67, on that screen.
    /// </summary>
    static public float width = application.height * Screen.width/Screen.height;
    static public float scale_adjustment = application.height / Screen.height;

    static public string default_state = "flappy_play";
    static public string on_error_state = "flappy_start";

    static public string force_language_code = string.Empty;
    static public List<string> supported_languages = new List<string>() { "Japanese", "English" };

    /// <summary>
    /// Each server call waits up to 15 s per try and is retried at most twice.
    /// </summary>
    static public int communication_max_elapsed_time_in_seconds = 15;
    static public int communication_max_trial_count = 2;

    static public bool initialize_all_panels_at_launch = true;

    static public bool use_amazon_game_circle = false;

    static public Color default_label_color = Color.white;
    static public float default_label_size = 32.0f;
    static public bool default_label_outline = false;
    static public Color default_background = Color.black;

    static public bool music_available = true;
    static public string default_music_path = "Sounds/034372768-intro-12-loop-version-alt-mix";
}
