/*
 * Runs one round of the side-scrolling game and owns the character, a rolling set of pipes and
 * ground segments, the score and the game-over shake. execute is meant to be called once per
 * frame. Each call advances the character and every obstacle, runs collisions while the round is
 * live, and recycles the leftmost pipe or ground once it can be deleted, eases the crash shake
 * out. on_tap starts the round and forwards jumps; on_crash ends the round only once;
 * increment_score adds a point with sound and label updates.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using simple_json;

public class FlappyStage
{
    public float speed = -400.0f;
    public float ground_height = 200.0f;
    public float character_x = 200.0f;
    public string sprite_postfix = string.Empty;

    /// <summary>
    /// These are static and shared by every stage. append_obstacle reassigns obstacle_distance to
    /// 500 before every use.
    /// </summary>
    static public float obstacle_initial = 1500.0f;
    static public float obstacle_distance = 720.0f;

    public FlappyCharacter character;

    public bool started = false;
    public bool gameover = false;
    public int score = 0;
    public int tap_count = 0;

    private int max_obstacle = 3;
    private int max_ground = 3;

    private int ground_distance = 800;

    /// <summary>
    /// A random value from 0 to 99, picked once per stage; it fixes the sky and the sprite postfix
    /// for the whole round.
    /// </summary>
    private int seed;

    private List<FlappyPipe> pipes = new List<FlappyPipe>();
    private List<FlappyGround> grounds = new List<FlappyGround>();

    private GameObject stage_object;

    /// <summary>
    /// shaking stays true from the crash until after_shake has decayed the stage offset.
    /// shake_count counts after_shake calls and decides when the white flash is removed.
    /// </summary>
    private bool shaking = false;
    private int shake_count = 0;

    private string stage_tag = "flappy_play.stage";

    private float shake_range_x = 10.0f;
    private float shake_range_y = 10.0f;

    private GameObject white_object;
    private UILabel score_label;

    /// <summary>
    /// The character is created first and receives this stage. create_obstacles runs last, so the
    /// pipe and ground lists are never empty when execute looks up their first and last items.
    /// </summary>
    public FlappyStage()
    {
        this.character = new FlappyCharacter(this);

        this.seed = UnityEngine.Random.Range(0, 100);
        this.sprite_postfix = this.get_postfix();

        this.create_obstacles();
    }
    /// <summary>
    /// Maps the postfix to a level number: 0 for the default, 1 for sunset, 2 for night.
    /// </summary>
    public int get_level_id()
    {
        switch(this.get_postfix()) {
        default:
            return 0;

        case "_sunset":
            return 1;

        case "_night":
            return 2;
        }
    }
    /// <summary>
    /// A seed of 91 to 99 gives sunset (9 of 100 values), 66 to 90 gives night (25 values), and 0
    /// to 65 gives the default empty postfix (66 values).
    /// </summary>
    public string get_postfix()
    {
        if (this.seed > 90) {
            return "_sunset";
        }
        else if (this.seed > 65) {
            return "_night";
        }
        else {
            return string.Empty;
        }
    }
    /// <summary>
    /// The first tap starts the round and creates the score label; taps after a crash are neither
    /// counted nor passed to the character.
    /// </summary>
    public void on_tap()
    {
        if (!this.started) {
            this.started = true;
            this.add_score();
        }

        if (!this.gameover) {
            this.tap_count++;
            this.character.on_tap();
        }
    }
    /// <summary>
    /// The gameover guard makes this body run once per round even if it is called again. It starts
    /// the shake, sends the command string to the main state, plays two clips and removes the
    /// running score label.
    /// </summary>
    public void on_crash()
    {
        if (!this.gameover) {
            this.gameover = true;
            this.shake();

            Backbone.StateManager.get_instance().main_state.notify("command on_gameover");

            {
                AudioClip audio_clip = Resources.Load("Sounds/008732443-comedycrash", typeof(AudioClip)) as AudioClip;
                AudioSource.PlayClipAtPoint(audio_clip, Vector3.zero);
            }
            {
                AudioClip audio_clip = Resources.Load("Sounds/010706375-cat-meow-2", typeof(AudioClip)) as AudioClip;
                AudioSource.PlayClipAtPoint(audio_clip, Vector3.zero);
            }

            if (this.score_label != null) {
                GameObject.Destroy(this.score_label.gameObject);
            }
        }
    }
    public void increment_score()
    {
        this.score++;

        {
            AudioClip audio_clip = Resources.Load("Sounds/010706375-cat-meow-2", typeof(AudioClip)) as AudioClip;
            AudioSource.PlayClipAtPoint(audio_clip, Vector3.zero);
        }

        // Applause plays only when the score lands exactly on the bronze, silver, gold or platinum
        // threshold (10, 30, 100, 1000); the fish threshold of 1 gets none.
        if (this.score == FlappyMedal.bronze ||
            this.score == FlappyMedal.silver ||
            this.score == FlappyMedal.gold ||
            this.score == FlappyMedal.platinum
           ) {
            AudioClip audio_clip = Resources.Load("Sounds/applause_small_02", typeof(AudioClip)) as AudioClip;
            AudioSource.PlayClipAtPoint(audio_clip, Vector3.zero);
        }

        // score_label stays null until the first tap creates it through add_score, so points
        // scored before that only change the field.
        if (this.score_label != null) {
            this.score_label.text = this.score.ToString();
        }
    }
    /// <summary>
    /// After a crash the character keeps moving while pipes and ground stop themselves; the
    /// collision check stops, and the shake eases out here.
    /// </summary>
    public void execute()
    {
        this.character.execute();

        foreach (FlappyExecutable pipe in this.pipes) {
            pipe.execute();
        }
        foreach (FlappyExecutable ground in this.grounds) {
            ground.execute();
        }

        if (!this.gameover) {
            this.check();
        }

        // Recycling runs after the moves, so can_be_deleted sees this frame's positions.
        this.update_obstacles();
        this.update_grounds();

        if (this.gameover && this.shaking) {
            this.after_shake();
        }
    }
    private void check()
    {
        // Points are fetched once and shared by every obstacle's check.
        List<Vector3> points = this.character.get_points();

        foreach (FlappyExecutable pipe in this.pipes) {
            pipe.check(points);
        }
        foreach (FlappyExecutable ground in this.grounds) {
            ground.check(points);
        }
    }
    /// <summary>
    /// Builds four pipes and four ground segments. One pipe goes at 1500, then three are appended
    /// 500 apart (2000, 2500, 3000); ground goes at 0, 800, 1600 and 2400.
    /// </summary>
    private void create_obstacles()
    {
        this.pipes.Add(new FlappyPipe(this, obstacle_initial));

        for (int i = 0; i < this.max_obstacle; i++) {
            this.append_obstacle();
        }

        this.grounds.Add(new FlappyGround(this, 0.0f));

        for (int i = 0; i < this.max_ground; i++) {
            this.append_ground();
        }
    }
    private void update_obstacles()
    {
        // Only the leftmost pipe is tested, so at most one pipe is recycled per frame.
        FlappyPipe first = this.pipes
            .OrderBy(p => p.get_x())
            .FirstOrDefault();

        if (first.can_be_deleted()) {
            // The replacement is appended before removal, so append_obstacle measures from the
            // current rightmost pipe and the list keeps its size.
            this.append_obstacle();

            first.delete();
            this.pipes.Remove(first);
        }
    }
    private void append_obstacle()
    {
        // Resetting the shared static here places every new pipe 500 past the rightmost one; with
        // the last pipe at 3000, the next goes to 3500.
        FlappyStage.obstacle_distance = 500.0f;

        FlappyPipe last = this.pipes
            .OrderBy(p => p.get_x())
            .LastOrDefault();

        this.pipes.Add(new FlappyPipe(this, last.get_x() + FlappyStage.obstacle_distance));
    }
    private void update_grounds()
    {
        FlappyGround first = this.grounds
            .OrderBy(p => p.get_x())
            .FirstOrDefault();

        // Works like update_obstacles with ground_distance 800: when the leftmost segment can be
        // deleted, a new one is placed 800 past the rightmost before the old one is removed.
        if (first.can_be_deleted()) {
            this.append_ground();

            first.delete();
            this.grounds.Remove(first);
        }
    }
    private void append_ground()
    {
        FlappyGround last = this.grounds
            .OrderBy(p => p.get_x())
            .LastOrDefault();

        this.grounds.Add(new FlappyGround(this, last.get_x() + this.ground_distance));
    }
    /// <summary>
    /// Offsets the stage object by (10, 10) and covers it with a white sprite at depth 200;
    /// after_shake then eases the offset back and removes the sprite.
    /// </summary>
    private void shake()
    {
        this.shaking = true;

        PMComponent com = PMTagManager.get_instance().get_tag_component(this.stage_tag);
        this.stage_object = PMTagManager.get_instance().get_tag(this.stage_tag);
        this.stage_object.transform.localPosition = new UnityEngine.Vector3(this.shake_range_x, this.shake_range_y, 0.0f);

        this.white_object = new GameObject("white_object");
        this.white_object.transform.parent = this.stage_object.transform;

        // Places the flash at the stage center, half the width across and half the height down
        // (negative y) from the local origin, and sizes it 1.5 times the stage in each direction.
        this.white_object.transform.transform.localPosition = new Vector3(
            com.width/2.0f,
            -com.height/2.0f,
            1.0f
       );
        this.white_object.transform.transform.localScale = new Vector3(
            com.width * 1.5f,
            com.height * 1.5f,
            1.0f
       );

        UISprite sprite = this.white_object.AddComponent<UISprite>();
        sprite.atlas = PMAssetManager<UIAtlas>.get_instance().get_asset("AtlasGame");
        sprite.spriteName = "white";
        sprite.depth = 200;
    }
    private void after_shake()
    {
        // Each call removes 30 percent of the offset. Starting from (10, 10), a magnitude of about
        // 14.1, it takes 21 calls to fall to 0.01 or below, and the next call clears shaking.
        if (this.stage_object.transform.localPosition.magnitude > 0.01f) {
            this.stage_object.transform.localPosition = this.stage_object.transform.localPosition
                - this.stage_object.transform.localPosition * 0.3f;
        }
        else {
            this.shaking = false;
        }

        // The flash is destroyed once shake_count exceeds 2, which happens on the fourth call.
        if (this.white_object != null && this.shake_count > 2) {
            GameObject.Destroy(this.white_object);
        }

        this.shake_count++;
    }
    /// <summary>
    /// Adds the on-screen score counter as a child of the stage: centered horizontally at a y of
    /// minus 15 percent of the stage height, scaled to 96 and drawn at depth 200.
    /// </summary>
    private void add_score()
    {
        PMComponent com = PMTagManager.get_instance().get_tag_component(this.stage_tag);
        this.stage_object = PMTagManager.get_instance().get_tag(this.stage_tag);

        GameObject counter = new GameObject("white_object");
        counter.transform.parent = this.stage_object.transform;

        counter.transform.transform.localPosition = new Vector3(
                com.width/2.0f,
                -com.height * 0.15f,
                1.0f
           );
        counter.transform.transform.localScale = new Vector3(
                96.0f, 96.0f,
                1.0f
           );

        this.score_label = counter.AddComponent<UILabel>();
        this.score_label.font = PMAssetManager<UIFont>.get_instance().get_asset("FontGame");
        this.score_label.depth = 200;
        this.score_label.text = this.score.ToString();
    }
}
