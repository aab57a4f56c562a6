using System;

/**
 * 玩家变量，键值对
 */
[Serializable]
public class UserVar
{
    public string k;
    public string v;
}
