/*
 * Drives the tunnel visualizer. When canTriggerMorph is set, it asks the TubeMashMorpher on
 * parentObject for a shape change every morphInterval seconds. RandConfig uses a seeded generator
 * to pick skins and, optionally, a starting mesh.
 */
using UnityEngine;

public class Vs3ControllerScript : BaseVisualizer {

    public GameObject[] objects;
    public GameObject parentObject;
    ThrumpingScript thrumpingScript;
	
    public Transform startPos;
    public Transform endPos;
	
    public Camera mainCamera;
    public bool canTriggerMorph;
    public bool startWithRandomMorph;
    public float cameraTransitionSpeed = 1.0f;
    public float morphInterval = 20.0f;
    private float startMorphTime;
	
	TubeMashMorpher tubeMashMorpher;
	
	// Use this for initialization
	void Start () {
		tubeMashMorpher = (TubeMashMorpher)parentObject.GetComponent(typeof(TubeMashMorpher));

		visualizerName = "tunnel";
		
		startMorphTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        // The base update runs only inside the editor.
        if( Application.isEditor )
            base.Update();

		if (canTriggerMorph == true && ((Time.time - startMorphTime) > morphInterval))
		{
			startMorphTime = Time.time;
			tubeMashMorpher.triggerShapeChange();
        }
	}
	
	override public void RandConfig(int Seed)
	{
		base.RandConfig(Seed);
		// The same Seed always yields the same choices. Reordering the random.Next calls below
		// would change which texture, mask and mesh a given seed picks.
		System.Random random=new System.Random(12*(Seed-18));

		TileAnimCrossFadeScript tileAnim=parentObject.GetComponentInChildren<TileAnimCrossFadeScript>();
		if (tileAnim)
		{
			int skinIdx=random.Next(tileAnim.textures.Length);
			tileAnim.setTextureIdx(skinIdx);
		}
		
		ProTileAnimCrossFadeScript proTileAnim=parentObject.GetComponentInChildren<ProTileAnimCrossFadeScript>();
		if (proTileAnim)
		{
			int skinIdx = random.Next(proTileAnim.textures.Length);
			int maskIdx = random.Next(proTileAnim.maskTexture.Length);
			proTileAnim.setTextureIdxs(skinIdx,maskIdx);
		}
		
		Util.Debug_Log ("Tunnel RandConfig");
		
		if (startWithRandomMorph == true)
		{
			TubeMashMorpher tubeMashMorpher=parentObject.GetComponentInChildren<TubeMashMorpher>();
			if (tubeMashMorpher)
			{
				// Any key shape index from 0 to Length-1. setMeshIndex also moves the morph time
				// there, so later shape changes continue from that mesh.
				int randMeshIdx = random.Next(tubeMashMorpher.m_Meshes.Length);
				tubeMashMorpher.setMeshIndex(randMeshIdx);
				Util.Debug_Log ("Tunnel RandConfig set m_SrcMesh to " + randMeshIdx + " from length (cheated) " + tubeMashMorpher.m_Meshes.Length);
			}
		}
	}

}
