/*
 * Unity entry component. OnAwake registers the game atlas, the font and each screen's panel JSON
 * before the base setup, then initializes the start panel and shows a banner ad. Start navigates
 * to flappy_start and then calls the main state's init directly.
 */
using UnityEngine;
using Backbone;

public class your_main : PMBackboneBase
{
    public your_main()
    {
    }
    override public void OnAwake()
    {
        Debug.Log("main(OnAwake):" + TimeManager.get_instance().now_epoch_seconds());

        PMAssetManager<UIAtlas>.get_instance().add_asset("AtlasGame");
        PMAssetManager<UIFont>.get_instance().add_asset("FontGame");

        PMManager.get_instance().add_pm_json("Panels/flappy_start");
        PMManager.get_instance().add_pm_json("Panels/flappy_top");
        PMManager.get_instance().add_pm_json("Panels/flappy_play");
        PMManager.get_instance().add_pm_json("Panels/flappy_result");
        PMManager.get_instance().add_pm_json("Panels/flappy_ready");
        PMManager.get_instance().add_pm_json("Panels/flappy_voucher_list");

        base.OnAwake();

        PMManager.get_instance().initialize_pm_panel("Panels/flappy_start");

        AdmobManager.ShowAd("ADMOB_PUBLISHER_ID", "bottom", "smart_banner");
    }
    void Start()
    {
        StateManager.get_instance().navigate("flappy_start", true);
        StateManager.get_instance().main_state.init();
    }
    void OnGUI()
    {
    }
}
