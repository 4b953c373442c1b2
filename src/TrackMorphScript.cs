using UnityEngine;

/// <summary>
/// Morphs the mesh one step at a time between adjacent entries of m_Meshes, swapping the track
/// texture when moving up and back when returning down.
/// </summary>
[RequireComponent(typeof(MeshFilter))]

public class TrackMorphScript : MonoBehaviour
{
	public Mesh[] m_Meshes;			// Source meshes to interpolate between
	public Mesh m_Mesh;
	private float m_startMorphTime;
	public bool m_AnimateAutomatically = true;	// Move through the morph targets automatically
	public float m_OneLoopLength = 1.0f;		// Length of complete morph in seconds
	private float m_Weight = -1;	// Animation weight (only used internally)
	public int m_curMeshIndex = 0;
	public int m_destMeshIndex = 0;
	private int m_curDestMeshIndex = 0;
	private int dir = 0;
	public Texture2D[] trackTextures;
	
	public MoveObjectScript  lightMove;
	void OnApplicationQuit()
	{
		if (m_Mesh)
			Destroy(m_Mesh);
	}
	
	/// <summary>
	/// Blends the vertices of the current mesh toward the next mesh in the step. t is clamped to
	/// 0..1, so a value such as 1.3 late in a step draws the finished target.
	/// </summary>
	public void SetComplexMorph(float t)
	{
		// Skips the rebuild when t matches the previous weight. m_Weight is never written, so in
		// practice this only skips when t is near -1.
		if (Mathf.Approximately(m_Weight, t))
			return;
		
		t = Mathf.Clamp(t, 0, 1);
		
		Vector3[] vsStart = m_Meshes[m_curMeshIndex].vertices;
		Vector3[] vsFinish = m_Meshes[m_curDestMeshIndex].vertices;
		Vector3[] vsN = new Vector3[m_Mesh.vertexCount];
		
		// Relies on every source mesh having m_Mesh.vertexCount vertices, which Awake checks.
		for (int i = 0; i < vsN.Length; i++)
			vsN[i] = Vector3.Lerp(vsStart[i], vsFinish[i], t);
		
		m_Mesh.vertices = vsN;
		
		m_Mesh.RecalculateBounds();
	}

	/// <summary>
	/// Starts a walk toward mesh dest. Each step moves one index, so going from 0 to 3 takes three
	/// loops of m_OneLoopLength seconds.
	/// </summary>
	public void SetMorph(int dest)
	{
		if(m_curMeshIndex == dest) return;
		m_startMorphTime = Time.time; 
		m_AnimateAutomatically = true;
		m_destMeshIndex = dest;
		if(dest > m_curMeshIndex)
		{
			if(trackTextures.Length > 0)
			{
				// trackTextures needs at least two entries once it is non-empty, since index 1 is
				// read here.
				this.renderer.material.SetTexture("_MainTex", trackTextures[1]);
			}
			dir = 1;
		}
		else
		{
			dir = -1;
		}
		// The first target is the neighbour in the walk direction, not dest itself.
		m_curDestMeshIndex = m_curMeshIndex + 1*dir;
	}
	
	/// <summary>
	/// Validates the sources and gives this object its own mesh copy. Any failure turns off
	/// automatic animation and leaves m_Mesh unset.
	/// </summary>
	void Awake()
	{
		if (!enabled)
			return;



		MeshFilter meshF = GetComponent(typeof(MeshFilter)) as MeshFilter;
		
		// All meshes have to be setup
		for (int i = 0; i < m_Meshes.Length; i++) {
			if (m_Meshes[i] == null) {	// Didn't set the mesh, so we can't morph
				Debug.Log("MeshMorpher mesh  " + i + " has not been setup correctly");
				m_AnimateAutomatically = false;
				return;
			}
		}

		if (m_Meshes.Length < 2)	// Need at least 2
		{
			Debug.Log("The mesh morpher needs at least 2 source meshes");
			m_AnimateAutomatically = false;
			return;
		}
		
		// Copy first source mesh into our MeshFilter
		meshF.sharedMesh = m_Meshes[0];
		// Reading .mesh makes an instance copy, so editing vertices leaves the m_Meshes assets
		// unchanged. OnApplicationQuit destroys this copy.
		m_Mesh = meshF.mesh;

		
		// All source meshes need to have the same number of vertices
		int vertices = m_Mesh.vertexCount;
		for (int i = 0; i < m_Meshes.Length; i++) {
			if (m_Meshes[i].vertexCount != vertices)
			{
				Debug.Log("Mesh " + i + " doesn't have the same number of vertices as the first mesh");
				m_AnimateAutomatically = false;
				return;
			}
		}
	}
	
	public void StartAnimation()
	{ m_AnimateAutomatically = true; }
	
	public void StopAnimation()
	{ m_AnimateAutomatically = false; }
	
	public void ToggleAnimation()
	{ m_AnimateAutomatically = !m_AnimateAutomatically; }
	
	// Update is called once per frame
	void Update()
	{
		if (m_AnimateAutomatically) {
			// t is the fraction of the current step. With m_OneLoopLength = 2, 1 second in gives t
			// = 0.5.
			float t = Time.time - m_startMorphTime;
			t = t/m_OneLoopLength;
			SetComplexMorph(t);

			// When a step ends, both indices shift by dir and the timer restarts for the next
			// step.
			if(t > 1.0f)
			{
				m_curMeshIndex += dir;
				m_curDestMeshIndex += dir;
				
				if(dir > 0) 
				{
					// Going up stops only after the target passes above dest, then starts the light
					// movement.
					if(m_curDestMeshIndex > m_destMeshIndex)
					{
						m_AnimateAutomatically = false;
						if(lightMove)
						{
							lightMove.StartAnimation();
						}
					}
				}
				else
				{
					// Going down stops only after the target passes below dest, and restores
					// texture 0.
					if(m_curDestMeshIndex < m_destMeshIndex)
					{
						if(trackTextures.Length > 0)
						{
							this.renderer.material.SetTexture("_MainTex", trackTextures[0]);
						}
						
						m_AnimateAutomatically = false;
					}
				}
				
				m_startMorphTime = Time.time; 
				t = 1.0f;
			}


		}
	}
}
