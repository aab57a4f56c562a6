using System;

/**
 * 矿点埋伏者的信息；客户端只读返回的 status
 */
[Serializable]
public class MinePredator
{
}
