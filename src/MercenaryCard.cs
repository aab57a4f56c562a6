/*
 * Wraps the card that a mercenary camp grid offers for recruitment.
 */
using System;

/**
 * 佣兵
 */
[Serializable]
public class MercenaryCard
{
    public Card card;
}
