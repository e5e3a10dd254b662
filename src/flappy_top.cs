/*
 * Top screen state whose init only runs the base setup and reset.
 */
using UnityEngine;
using Backbone;
using simple_json;

public class flappy_top : StateIdle
{
    public flappy_top(string state_name)
        : base(state_name)
    {
    }
    override public void init()
    {
        base.init();

        this.reset();
    }
}
