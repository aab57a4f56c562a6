/// <summary>
/// The Game Center identity signature that /user/bind-game-center checks: the public key url,
/// the signed data and the signature.
/// </summary>
public class AppleGameCenterData
{
    public string puk;
    public string data;
    public string sig;
}
