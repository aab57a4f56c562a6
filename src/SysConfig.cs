/*
 * One configuration entry, with both key and value held as strings.
 */
using System;

/**
 * 服务器端的客户端配置项
 */
[Serializable]
public class SysConfig
{
	public string key;
	public string value;
}
