/*
 * Serializable login response: status, the user, any ban info and card templates.
 */
using System;
using System.Collections.Generic;

/**
 * 登录返回的数据
 */
[Serializable]
public class GameUserSessionPack
{
	public int status;
	public SessionUser user;
	public UserBanInfo userBanInfo;
	public List<CardTemplate> cardTemplates;
}
