using System;

/**
 * Client服务端相互通信的用的值对象
 */
[Serializable]
public class Marketplace : Building
{
    /**
     * 系统比汇率
     */
    public int systemRate;

    /**
     * 服务端指点给这个建筑物的比汇率
     * 如果是用户自己修改的，那么尽量尝试到服务器查询一次
     */
    public int rate;
}
