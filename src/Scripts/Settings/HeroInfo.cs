/*
 * Serializable hero entry: id, display name, magic ids and price.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HeroInfo
{
    public int heroId;
    public string name = "Mr SheMan";
    public List<int> magicIds = new List<int>();
    public int price = 100;
}
