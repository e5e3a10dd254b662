/*
 * Builds the result screen from the latest round. Score and medal take latest_score; best takes
 * the best score, raised first if this round beat it. The three are published as score, best and
 * medal, and then the user record is saved.
 */
using UnityEngine;
using Backbone;
using simple_json;

public class flappy_result : StateIdle
{
    public flappy_result(string state_name)
        : base(state_name)
    {
        this.music_asset_path = "Sounds/034372453-intro-14-seamless-loop";
        this.music_loop = true;
    }
    override public void init()
    {
        base.init();

        this.reset();

        FlappyScore score = new FlappyScore();
        score.amount = DataManager.get_instance().user.latest_score;

        FlappyBest best = new FlappyBest();
        // The comparison is strict: a score equal to the old best neither changes it nor marks
        // NEW.
        if (DataManager.get_instance().user.best_score < DataManager.get_instance().user.latest_score) {
            DataManager.get_instance().user.best_score = DataManager.get_instance().user.latest_score;
            best.best = true;
        }
        best.amount = DataManager.get_instance().user.best_score;

        FlappyMedal medal = new FlappyMedal();
        medal.amount = DataManager.get_instance().user.latest_score;

        this.pmm.assign_and_notify_bindable_data("score", score);
        this.pmm.assign_and_notify_bindable_data("best", best);
        this.pmm.assign_and_notify_bindable_data("medal", medal);

        DataManager.get_instance().user.save();
    }
}
