/*
 * Ready screen state with looping music. Both handlers navigate to the next state; on_default_path
 * first asks the model manager for the bindable data at the given path.
 */
using UnityEngine;
using Backbone;
using simple_json;

public class flappy_ready : StateIdle
{
    public flappy_ready(string state_name)
        : base(state_name)
    {
        this.music_asset_path = "Sounds/034372453-intro-14-seamless-loop";
        this.music_loop = true;
    }
    public void on_default()
    {
        DataManager dm = DataManager.get_instance();
        PMModelManager pmm = PMModelManager.get_instance();

        this.navigate("<next_state_name>");
    }
    public void on_default_path(string pmm_path)
    {
        DataManager dm = DataManager.get_instance();
        PMModelManager pmm = PMModelManager.get_instance();

        pmm.get_bindable_data(pmm_path);

        this.navigate("<next_state_name>");
    }
}
