/// <summary>
/// Server profile model with a numeric profile id and a nickname.
/// </summary>
public class FlappyProfile : FlappyBase {
	public int profile_id;
	public string nickname;
}
