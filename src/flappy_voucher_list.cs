/*
 * Lists vouchers not yet exchanged and lets the user exchange them all. A PMLoader is updated each
 * frame while a server call is pending. When the call's callback runs, or the call returns false
 * at once, the loader is ended with the follow-up step: publishing the list, or, after an
 * exchange, playing applause and returning to the default state.
 */
using UnityEngine;
using System;
using System.Linq;
using Backbone;
using simple_json;

public class flappy_voucher_list : StateIdle
{
    private PMLoader loader;

    public flappy_voucher_list(string state_name)
        : base(state_name)
    {
        this.music_asset_path = "Sounds/034372453-intro-14-seamless-loop";
        this.music_loop = true;
    }
    override public void init()
    {
        base.init();

        this.reset();
        PMTagManager.get_instance().get_tag("flappy_voucher_list.exchange_all").SetActive(false);

        this.loader = new PMLoader("voucher_list_main");
        this.loader.init();

        this.get();
    }
    override public Backbone.State execute(object data)
    {
        if (this.loader != null) {
            this.loader.update();
        }
        return base.execute(data);
    }
    private void get()
    {
        var parameters = new System.Collections.Generic.Dictionary<string, string>();
        // Asks only for vouchers that have not been exchanged yet.
        parameters["exchanged"] = "0";
        // On a false return, the loader is ended here with the same update_list step that
        // after_get uses.
        if (!Server<FlappyVoucher>.get_instance().get(parameters, this.after_get, true)) {
            this.loader.end(this.update_list);
        }
    }
    private void after_get()
    {
        this.loader.end(this.update_list);
        // Clearing loader stops execute from updating it after it has ended.
        this.loader = null;
    }
    private void update_list()
    {
        if (Server<FlappyVoucher>.get_instance().objects() != null) {
            // The exchange-all button appears only if at least one listed voucher has exchanged
            // set to false.
            int count = Server<FlappyVoucher>.get_instance().objects().Where(v => !v.exchanged).Count();
            if (count > 0) {
                PMTagManager.get_instance().get_tag("flappy_voucher_list.exchange_all").SetActive(true);
            }
        }
        this.pmm.assign_and_notify_bindable_data("gifts", Server<FlappyVoucher>.get_instance().objects());
    }
    public void on_exchange_all()
    {
        // Both buttons are hidden before the request, so neither can be pressed while the exchange
        // runs.
        PMTagManager.get_instance().get_tag("flappy_voucher_list.exchange_all").SetActive(false);
        PMTagManager.get_instance().get_tag("flappy_voucher_list.back").SetActive(false);
        this.exchange_all();
    }
    private void exchange_all()
    {
        this.loader = new PMLoader("voucher_list_main");
        this.loader.init();
        if (!Server<FlappyVoucher>.get_instance().other_dict("exchange_all", null, this.after_exchange_all, true)) {
            this.loader.end(this.on_exchanged);
        }
    }
    private void after_exchange_all()
    {
        this.loader.end(this.on_exchanged);
    }
    private void on_exchanged()
    {
        FlappyLog.log("on_exchanged");
        AudioClip audio_clip = Resources.Load("Sounds/applause_small_02", typeof(AudioClip)) as AudioClip;
        AudioSource.PlayClipAtPoint(audio_clip, Vector3.zero);

        // Clears the published gifts before leaving the screen.
        this.pmm.assign_and_notify_bindable_data("gifts", null);

        this.navigate(application.default_state);
    }
}
