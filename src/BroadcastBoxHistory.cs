/// <summary>
/// Record sent when a broadcast is read; BroadcastBox fills broad_cast_box_id.
/// </summary>
public class BroadcastBoxHistory : BoxBase
{
	public int broad_cast_box_id;

	public BroadcastBoxHistory ()	
	{
	}
}
