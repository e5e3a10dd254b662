/*
 * Drives the play screen. init builds a fresh FlappyStage, sets the sky to match its postfix,
 * shows the ready popup and syncs status; execute steps the stage every frame. Taps pass to the
 * stage, and the first one also closes the ready popup and hides the play UI. At game over the
 * score and tap count go to the user data and the result popup opens. The remaining handlers cover
 * share, rate, restart and voucher-list buttons.
 */
using UnityEngine;
using System;
using Backbone;
using simple_json;

public class flappy_play : StateIdle
{
    private FlappyStage stage;

    private bool tap_enabled = true;
    private bool ready = true;

    public flappy_play(string state_name)
        : base(state_name)
    {
        this.music_asset_path = "Sounds/034372453-intro-14-seamless-loop";
        this.music_loop = true;
    }
    override public void init()
    {
        base.init();

        this.reset();

        this.init_stage();
        this.make_ready();
        this.sync_status();
    }
    private void init_stage()
    {
        this.stage = new FlappyStage();
        this.update_sky();
    }
    /// <summary>
    /// Badge sync is passed as the status sync's callback rather than being started alongside it.
    /// </summary>
    private void sync_status()
    {
        FlappyStatus.sync(() => {
                FlappyBadge.sync(null);
        });
    }
    private void update_sky()
    {
        GameObject sky =  PMTagManager.get_instance().get_tag("sky");
        // The sprite name is sky plus the stage postfix, such as sky_night, so the sky matches the
        // level picked by the stage seed.
        sky.transform.FindChild("_background").GetComponent<UISprite>().spriteName = "sky" + this.stage.sprite_postfix;
    }
    private void make_ready()
    {
        this.ready = true;

        this.show_popup("flappy_ready");
    }
    override public Backbone.State execute(object data)
    {
        if (this.stage != null) {
            this.stage.execute();
        }
        return base.execute(data);
    }
    public void on_tap()
    {
        // ready is cleared on the first tap, so on_start runs once per round; every tap, the first
        // included, still reaches the stage, which starts the round on it.
        if (this.ready) {
            this.ready = false;
            this.on_start();
        }

        this.stage.on_tap();
    }
    public void on_start()
    {
        this.close_popup();

        PMTagManager.get_instance().get_tag("flappy_play.ui").SetActive(false);
    }
    public void on_gameover()
    {
        this.tap_enabled = true;

        if (this.stage.gameover && this.tap_enabled) {
            PMTagManager.get_instance().get_tag("flappy_play.tap").SetActive(false);
            this.tap_enabled = false;
            this.on_result();
        }
    }
    public void on_result()
    {
        // These values are stored on the user record before the popup opens; flappy_result.init
        // reads latest_score from there.
        DataManager.get_instance().user.latest_score = this.stage.score;
        DataManager.get_instance().user.latest_tap_count = this.stage.tap_count;

        this.show_popup("flappy_result");
        FlappyResult.submit(this.stage);
    }
    public void on_restart()
    {
        FlappyLog.log("on_restart");
        this.close_popup();

        this.navigate("flappy_play");
    }
    public void on_share()
    {
        FlappyLog.log("on_share");
        this.random_tweet();
    }
    private void random_tweet()
    {
        // Range with integer bounds excludes the maximum, so the index is 0 to 7, selecting the
        // keys tweet.0 to tweet.7; XXX in the text is replaced by the score.
        int tweet_index = UnityEngine.Random.Range(0, 8);
        string tweet_text = LocalizerNGUI.get_instance().get_localized_text("tweet." + tweet_index.ToString()).Replace("XXX", this.stage.score.ToString());
        string url = "https://nyankojump.example/download";
        string hashtag = "soranyanko";

        Intent.ShareTextTwitter(tweet_text, url, hashtag);
    }
    public string get_capture_message()
    {
        string message = LocalizerNGUI.get_instance().get_localized_text("tweet").Replace("XXX", this.stage.score.ToString());
        // The suffix follows the same thresholds as FlappyMedal, and none is added below 10; for
        // example, a score of 35 adds the silver text.
        if (this.stage.score >= FlappyMedal.platinum) {
            message += LocalizerNGUI.get_instance().get_localized_text("platinum");
        }
        else if (this.stage.score >= FlappyMedal.gold) {
            message += LocalizerNGUI.get_instance().get_localized_text("gold");
        }
        else if (this.stage.score >= FlappyMedal.silver) {
            message += LocalizerNGUI.get_instance().get_localized_text("silver");
        }
        else if (this.stage.score >= FlappyMedal.bronze) {
            message += LocalizerNGUI.get_instance().get_localized_text("bronze");
        }

        message += " => ";

        string url = "https://nyankojump.example/download";
        string hashtag = " #nyankojump";

        return message + url + hashtag;
    }
    public void on_rate()
    {
        FlappyLog.log("on_rate");
        string url = "https://nyankojump.example/rate";
        Intent.SendImplicitUrl(url);
    }
    public void on_advertisement()
    {
        FlappyLog.log("on_advertisement");
    }
    public void on_voucher_list()
    {
        this.close_popup();

        this.navigate("flappy_voucher_list");
    }
}
