/*
 * Cycles the texture shown on every plane, either through SwapTexture or when the keyInput key is
 * pressed in Update. The key path does the same steps without logging. Both paths restore the
 * "_Emission" color saved from the first plane. SwapMovieTexture instead shows the movie with
 * white emission and plays it on a loop.
 */
using UnityEngine;

public class Vs2SwapTextureScript : MonoBehaviour {

	public Texture[] textures;
	public MovieTexture movieTexture;
	private int curTexture;
	public Renderer[] planes;
    
    Color orgColor;

	public string keyInput = "3";
	
	// Use this for initialization
	void Start () {
        // planes must have at least one entry. This color is what every texture swap restores.
        orgColor = planes[0].material.GetColor("_Emission");
	}

    public void SwapTexture()
    {
		Util.Debug_Log("SwapTexture: old texture " + curTexture);
		// curTexture starts at 0, so the first swap shows textures[1], or textures[0] again if
		// there is only one texture.
		curTexture = (curTexture+1)%textures.Length; 
		Util.Debug_Log("SwapTexture: new texture " + curTexture + " of " + textures.Length);
		for(int i = 0; i < planes.Length; i++)	
		{

            planes[i].material.SetColor("_Emission", orgColor);
		    planes[i].material.mainTexture = textures[curTexture];
			planes[i].material.SetTexture("_SecondTex", textures[curTexture]);
		}
		
    }
	
	public void SwapMovieTexture() {
		if( movieTexture == null ) {
			return;
		}
        for(int i = 0; i < planes.Length; i++)	
        {
            // White emission is kept only until the next texture swap puts orgColor back.
            planes[i].material.SetColor("_Emission", Color.white);
            planes[i].material.mainTexture = movieTexture;
        }
        movieTexture.loop = true;
        movieTexture.Play();
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(keyInput))
        {
			curTexture = (curTexture+1)%textures.Length; 
			for(int i = 0; i < planes.Length; i++)	
			{
            	planes[i].material.SetColor("_Emission", orgColor);
				planes[i].material.mainTexture = textures[curTexture];
				planes[i].material.SetTexture("_SecondTex", textures[curTexture]);
			}
			
        }
	}
}
