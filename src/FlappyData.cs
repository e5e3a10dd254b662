/*
 * Defines three bindables for the result screen. Each one turns a single integer amount into a
 * two-row PMLayout, with a caption above and a value below, through convert. FlappyBest shows the
 * best score and flags a new record. FlappyMedal maps the amount to a medal sprite through its
 * static thresholds. FlappyScore counts the shown number up from zero with a text tween.
 * FlappyStage and flappy_play also read the medal thresholds, which are public statics, so
 * changing one moves the medal shown, the applause point and the share-message suffix together.
 */
using UnityEngine;
using simple_json;

public class FlappyBest : PMBindable
{
    public bool best = false;
    public int amount;

    public FlappyBest()
    {
    }
    public override PMComponent convert(PMComponent parent)
    {
        // row_ratios splits the layout 30 to 70, giving the caption the smaller top row and the
        // number the larger one.
        PMLayout layout = new PMLayout();
        layout.num_row = 2;
        layout.offsets = new System.Collections.Generic.List<float>()
        {10, 10, 10, 10
        };
        layout.row_ratios = new System.Collections.Generic.List<float>()
        {30.0f, 70.0f
        };

        PMElement label = new PMElement();
        label.button = false;
        label.font_name = "FontGame";
        label.label_size = 48.0f;
        // Colors are RGBA lists. An ordinary best gets an orange caption; when best was set
        // because this round beat the stored record, the caption says NEW and is pure red.
        if (!this.best) {
            label.label_text = "best";
            label.label_color = new System.Collections.Generic.List<float>()
            {1, 0.5f, 0, 1
            };
        }
        else {
            label.label_text = "best: NEW!";
            label.label_color = new System.Collections.Generic.List<float>()
            {1, 0, 0, 1
            };
        }

        PMElement status = new PMElement();
        status.button = false;
        status.label_text = this.amount.ToString();
        status.font_name = "FontGame";
        status.label_size = 96;

        layout.children.Add(label);
        layout.children.Add(status);

        return layout;
    }
}
public class FlappyMedal : PMBindable
{
    public int amount;

    public FlappyMedal()
    {
    }
    /// <summary>
    /// These are the minimum amounts for each tier, checked from the highest down in
    /// get_sprite_name. For example, an amount of 45 fails 1000 and 100, passes 30, and gets
    /// silver.
    /// </summary>
    static public int platinum = 1000;
    static public int gold = 100;
    static public int silver = 30;
    static public int bronze = 10;
    static public int fish = 1;
    public override PMComponent convert(PMComponent parent)
    {
        PMLayout layout = new PMLayout();
        layout.num_row = 2;
        layout.offsets = new System.Collections.Generic.List<float>()
        {10, 10, 10, 10
        };
        layout.row_ratios = new System.Collections.Generic.List<float>()
        {20.0f, 80.0f
        };

        PMElement label = new PMElement();
        label.button = false;
        label.label_text = "reward";
        label.font_name = "FontGame";
        label.label_color = new System.Collections.Generic.List<float>()
        {1, 0.5f, 0, 1
        };

        // With no medal (an amount below 1, which yields medal_background) the caption is drawn at
        // 48; every earned tier uses 96.
        if (this.get_sprite_name() != "medal_background") {
            label.label_size = 96.0f;
        }
        else {
            label.label_size = 48.0f;
        }

        PMLayout medal = new PMLayout();

        PMElement icon = new PMElement();
        icon.button = false;
        icon.icon = true;
        icon.icon_layout = string.Empty;
        icon.icon_sprite = this.get_sprite_name();
        // The food_0 tier, for amounts 1 to 9, uses a smaller 120 by 120 icon; the medal sprites
        // and the background use 180 by 180.
        if (this.get_sprite_name() != "food_0") {
            icon.icon_size = new System.Collections.Generic.List<float>()
            {180, 180
            };
        }
        else {
            icon.icon_size = new System.Collections.Generic.List<float>()
            {120, 120
            };
        }

        medal.children.Add(icon);

        layout.children.Add(label);
        layout.children.Add(medal);

        return layout;
    }
    /// <summary>
    /// Returns the first tier whose threshold the amount reaches; zero or negative amounts fall
    /// through to medal_background.
    /// </summary>
    private string get_sprite_name()
    {
        if (this.amount >= FlappyMedal.platinum) {
            return "medal_platinum";
        }
        else if (this.amount >= FlappyMedal.gold) {
            return "medal_gold";
        }
        else if (this.amount >= FlappyMedal.silver) {
            return "medal_silver";
        }
        else if (this.amount >= FlappyMedal.bronze) {
            return "medal_bronze";
        }
        else if (this.amount >= FlappyMedal.fish) {
            return "food_0";
        }
        else {
            return "medal_background";
        }
    }
}
public class FlappyScore : PMBindable
{
    public int amount;

    public FlappyScore()
    {
    }
    public override PMComponent convert(PMComponent parent)
    {
        PMLayout layout = new PMLayout();
        layout.num_row = 2;
        layout.offsets = new System.Collections.Generic.List<float>()
        {10, 10, 10, 10
        };
        layout.row_ratios = new System.Collections.Generic.List<float>()
        {30.0f, 70.0f
        };

        PMElement label = new PMElement();
        label.button = false;
        label.label_text = "score";
        label.font_name = "FontGame";
        label.label_size = 48.0f;

        PMElement score = new PMElement();
        score.button = false;
        // The value starts as a dash and is replaced by the text tween, which counts from 0 to
        // amount over 0.5 s after a 1.5 s delay.
        score.label_text = "-";
        score.font_name = "FontGame";
        score.label_size = 96.0f;
        label.label_color = new System.Collections.Generic.List<float>()
        {1, 0.5f, 0, 1
        };

        PMTween tween = new PMTween();
        tween.tween_type = "text";
        tween.text_from = 0;
        tween.text_to = this.amount;
        tween.delay = 1.5f;
        tween.duration = 0.5f;
        score.tweens.Add(tween);

        layout.children.Add(label);
        layout.children.Add(score);

        return layout;
    }
}
