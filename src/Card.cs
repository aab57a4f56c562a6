/*
 * Serializable card value object. The copy constructor duplicates it field by field, and the four
 * loaded flags track image loading on the client without being serialized.
 */
using System;

[Serializable]
public class Card : BaseEntity
{
    public string avatar;

    public string image;

    public string smallImage;

    public string bigImage;

    public string name;

    public int star;
    public int level;
    public int tier; //阶

    public int hp;
    public int atk;

    public int exp;

    public int baseExp; //升级精华的

    public int food; //马德拉的数量
    public String skill;

    public String skillEffect;

    public int skillLevel;

    public int version;

    public int amount;


    public Race race;

    /// <summary>
    /// These fields are marked NonSerialized, so a card read from serialized data keeps these flags
    /// at false until loading code sets them.
    /// </summary>
    [NonSerialized]
    public bool avatarLoaded = false;

    [NonSerialized]
    public bool imageLoaded = false;

    [NonSerialized]
    public bool smallImageLoaded = false;

    [NonSerialized]
    public bool bigImageLoaded = false;

    public int price;

    public CardTemplate cardTemplate;

    public bool locked;


    public Card()
    {
    }


    /// <summary>
    /// Copies each field by assignment, including the loaded flags; skillEffect and price are not
    /// assigned and keep their defaults, null and zero.
    /// </summary>
    public Card(Card card)
    {
        id = card.id;
        avatar = card.avatar;
        image = card.image;
        smallImage = card.smallImage;
        bigImage = card.bigImage;
        name = card.name;
        star = card.star;
        level = card.level;
        tier = card.tier;
        hp = card.hp;
        atk = card.atk;
        exp = card.exp;
        baseExp = card.baseExp;
        food = card.food;
        skill = card.skill;
        skillLevel = card.skillLevel;
        cardTemplate = card.cardTemplate;
        version = card.version;
        amount = card.amount;
        race = card.race;
        avatarLoaded = card.avatarLoaded;
        imageLoaded = card.imageLoaded;
        smallImageLoaded = card.smallImageLoaded;
        bigImageLoaded = card.bigImageLoaded;
        locked = card.locked;
    }
}
