/// <summary>
/// Server model pairing an integer amount with the voucher id it inherits.
/// </summary>
public class FlappyAmount : FlappyBaseVoucherable {
	public int amount;
}
