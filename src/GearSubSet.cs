/*
 * Serializable record that pairs a piece count with its effects.
 */
using System;
using System.Collections.Generic;

/**
 * 套装件数效果：穿满 count 件时生效
 */
[Serializable]
public class GearSubSet
{
    public int count;

    public List<GearEffect> effects;
}
