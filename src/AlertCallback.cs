/// <summary>
/// Void delegate with no parameters; any argumentless method matches it.
/// </summary>
public delegate void AlertCallback();
