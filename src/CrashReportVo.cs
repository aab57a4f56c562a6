/// <summary>
/// The crash report body: the saved log and the device it came from.
/// </summary>
public class CrashReportVo
{
    public string exception;
    public string deviceModel;
    public string deviceName;
    public string operatingSystem;
    public string operatingSystemFamily;
    public string systemMemorySize;
}
