/*
 * Looks up a decoration prefab by id in the list for the given environment, with customDecors
 * serving E_NONE. When nothing is found, it logs an error and falls back to customDecors at the
 * same id, or to its first entry.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class DecorationsSO : ScriptableObject
{
    public SecretElem secret;
    public List<DecorationElem> customDecors = new List<DecorationElem>();
    public List<DecorationElem> grassDecors = new List<DecorationElem>();
    public List<DecorationElem> lavaDecors = new List<DecorationElem>();
    public List<DecorationElem> desertDecors = new List<DecorationElem>();
    public List<DecorationElem> iceDecors = new List<DecorationElem>();
    public List<DecorationElem> rockDecors = new List<DecorationElem>();

    public DecorationElem GetDecorPrefab(int id, Cell.ENVIROTYPE enviroType)
    {
        DecorationElem decor = null;
        // Environment values without a case leave decor null, so they reach the fallback below.
        switch (enviroType)
        {
            case Cell.ENVIROTYPE.E_NONE:
                // Only the upper bound is checked, so id must be non-negative.
                if (id < customDecors.Count)
                {
                    decor = customDecors[id];
                }
                break;
            case Cell.ENVIROTYPE.E_ICE:
                if (id < iceDecors.Count)
                {
                    decor = iceDecors[id];
                }
                break;
            case Cell.ENVIROTYPE.E_GRASS:
                if (id < grassDecors.Count)
                {
                    decor = grassDecors[id];
                }
                break;
            case Cell.ENVIROTYPE.E_DESERT:
                if (id < desertDecors.Count)
                {
                    decor = desertDecors[id];
                }
                break;
            case Cell.ENVIROTYPE.E_LAVA:
                if (id < lavaDecors.Count)
                {
                    decor = lavaDecors[id];
                }
                break;
            case Cell.ENVIROTYPE.E_ROCK:
                if (id < rockDecors.Count)
                {
                    decor = rockDecors[id];
                }
                break;
        }

        
        // A list slot that holds null also ends up here. The fallback needs customDecors to be
        // non-empty; for example, id 4 with three custom entries returns customDecors[0].
        if (decor == null)
        {
            Debug.LogError("Cant find eviroPrefab: id:" + id + " enviro type:" + enviroType);
            if (id < customDecors.Count)
            {
                decor = customDecors[id];
            }
            else
            {
                decor = customDecors[0];
            }
        }

        return decor;
    }
}
