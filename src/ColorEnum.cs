/// <summary>
/// Named colours as 0xAARRGGBB values, for UiUtils.ColorFromHex.
/// </summary>
public enum ColorEnum : uint
{
	DarkBone = 0xFF7D6A4B,
	Redish = 0xFFCC3333
}
