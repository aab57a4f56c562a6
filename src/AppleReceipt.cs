/// <summary>
/// Wraps a receipt payload string in a single public field.
/// </summary>
public class AppleReceipt
{
	public string Payload;
}
