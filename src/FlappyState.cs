/// <summary>
/// Character states in which execute runs one frame and returns the state to use next. The base
/// updates the character's position and returns itself. The wait and idle states play the wait or
/// fall animation and then update position. The tap state plays the jump once and hands over to a
/// new idle state without a position update that frame.
/// </summary>
public class FlappyState
{
    protected FlappyCharacter character;

    public FlappyState(FlappyCharacter character)
    {
        this.character = character;
    }
    public virtual FlappyState execute()
    {
        this.character.update_position();

        return this;
    }
}
public class FlappyWaitState : FlappyState
{
    public FlappyWaitState(FlappyCharacter character)
        : base(character)
    {
    }
    public override FlappyState execute()
    {
        this.character.animation_wait();
        return base.execute();
    }
}
public class FlappyTapState : FlappyState
{
    public FlappyTapState(FlappyCharacter character)
        : base(character)
    {
    }
    public override FlappyState execute()
    {
        this.character.animation_jump();
        return new FlappyIdleState(this.character);
    }
}
public class FlappyIdleState : FlappyState
{
    public FlappyIdleState(FlappyCharacter character)
        : base(character)
    {
    }
    public override FlappyState execute()
    {
        this.character.animation_fall();
        return base.execute();
    }
}
