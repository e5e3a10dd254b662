/// <summary>
/// Base model that adds a voucher id to FlappyBase for voucher-linked records.
/// </summary>
public class FlappyBaseVoucherable : FlappyBase {
	public int voucher_id;
}
