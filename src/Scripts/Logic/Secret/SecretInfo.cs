/*
 * Runtime copy of one secret's border size, border type and game-board indices, filled from the
 * '#'-split string that SecretElem.GetStringInfo builds.
 */
using UnityEngine;
[System.Serializable]
public class SecretInfo {
    
    public int borderSize;
    public SecretElem.DECO_BORDER borderType;

    public Vector2 indexGame = new Vector2();
    public Vector2 borderGame = new Vector2();

    public void Init(string[] tab)
    {

        borderSize = System.Convert.ToInt32(tab[0]);
        borderType = (SecretElem.DECO_BORDER)System.Convert.ToInt32(tab[1]);
        
        // tab[2] and tab[4] are the cell and border game indices; the editor indices at tab[3] and
        // tab[5] are skipped.
        Vector2 indxGame = SecretElem.ParseVector2Data(tab[2]);
        indexGame.x = indxGame.x;
        indexGame.y = indxGame.y;
        
        Vector2 borGame = SecretElem.ParseVector2Data(tab[4]);
        borderGame.x = borGame.x;
        borderGame.y = borGame.y;

        
        
    }
}
