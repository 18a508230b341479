/*
 * Removes its GameObject after a delay plus a fade. Update counts afterTime seconds, then spends
 * alphaTime seconds lerping each child SpriteRenderer's alpha from the value captured in Start
 * down to zero. It destroys the object on the frame after the fade time is reached.
 */
using UnityEngine;


public class DestroyTimeAlpha : MonoBehaviour {

    public float afterTime = 1;
    public float alphaTime = 0.5f;
    private float dt = 0;
    private float dta = 0;

    SpriteRenderer[] srs = new SpriteRenderer[0];
    float[] startAlphas = new float[0];
    
    // Use this for initialization
	void Start () {
	
	    srs = GetComponentsInChildren<SpriteRenderer>(true);
	    startAlphas = new float[srs.Length];
	    for (int i =0; i < startAlphas.Length; i++)
	    {
	        startAlphas[i] = srs[i].color.a;    
	    }
	}

    public DestroyTimeAlpha SetParams(float afterTime, float alphaTime)
    {
        this.afterTime = afterTime;
        this.alphaTime = alphaTime;
        return this;
    }
	
	// Update is called once per frame
	void Update () {
		// An alphaTime of 0 or less makes the object vanish with no fade once afterTime passes.
		if (dt >= afterTime )
		{
		    if (dta >= alphaTime)
		    {
		        DestroyImmediate(this.gameObject);	
		    }
		    else
		    {
		        dta += Time.deltaTime;
		        float val =  dta / alphaTime;
		        for(int i =0; i < srs.Length; i++)
		        {
		            SpriteRenderer s = srs[i];
		            Color c = s.color;
		            c.a = Mathf.Lerp(startAlphas[i], 0, val);
		            s.color = c;
		            
		        }
		    }
		}
		else
		{
			dt += Time.deltaTime;
		}
	}
	

}
