using System;

/// <summary>
/// The server's answer envelope: status 0 is success, other codes are per call.
/// </summary>
[Serializable]
public class LomResponse<T>
{
	public int status;
	public T data;
}
