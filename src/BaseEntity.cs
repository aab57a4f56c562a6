/*
 * Base for serializable value objects; id starts at EMPTY_ID, zero, until it is assigned.
 */
using System;

/**
 * 所有值对象的基类
 */
[Serializable]
public class BaseEntity
{
	public static readonly int EMPTY_ID = 0;

	public int id = EMPTY_ID;
}
