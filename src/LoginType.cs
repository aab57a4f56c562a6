/// <summary>
/// Twelve login kinds; InstallUUID is zero and therefore the default.
/// </summary>
public enum LoginType
{
	InstallUUID,
	Qihoo360,
	UC,
	HuaWei,
	Anzhi,
	Xiaomi,
	Erhu,
	Meizu,
	Baidu,
	Yuntu,
	Apple,
	Wechat
}
