/*
 * Startup state that initializes the data manager, moves on to the default state, and then
 * requests the profile from the server without parameters or callback.
 */
using UnityEngine;
using Backbone;
using simple_json;

public class flappy_start : StateSaveLoad
{
    public flappy_start(string state_name)
        : base(state_name)
    {
    }
    override public void init()
    {
        base.init();

        DataManager dm = DataManager.get_instance();
        encrypt_manager em = encrypt_manager.get_instance();
        dm.init();

        this.navigate(application.default_state);

        Server<FlappyProfile>.get_instance().get(null, null, false);
    }
}
