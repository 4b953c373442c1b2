using UnityEngine;
using System.Collections;

/// <summary>
/// Scatters particles over this object's mesh surface and gives each one a velocity sideways to its
/// outward direction; Reset replays the scatter, and Explode replays it at a higher speed_modifier.
/// </summary>
public class ParticleScript : MonoBehaviour {
	public Transform endPuff;
	public float lifetime = 3.0f;
	public int numberOfParticles = 300;
	public float start_velocity = 4.0f;
	public float inheritedVelocity = 1.0f;
	public float velocityDamping = 0.95f;
		
	private Rigidbody m_rigidbody;
	private Particle[] particles;
	private Vector3[] start_positions;
	private Vector3[] velocities;
	private Vector3[] velocity_positions;
	private float end_time; // the time at which the object will dissappear
	private bool ready;
    private Color[] curColor;
    private Color[] targetColor;
    private Color[] modifiedColor;
    private ParticleAnimator particleAnimator;
    private float startTime;
	
	public float speed_modifier;

	
	void Initialize() {
		// The lifetime is scaled by speed_modifier, so with the default of zero end_time equals
		// the current time.
		end_time = Time.time + lifetime*speed_modifier;
	    ready = false;
		StartCoroutine("StartTrail");	
	}
	
	
	IEnumerator StartTrail() {
		particleEmitter.Emit(numberOfParticles);
        particles = particleEmitter.particles;
        // Positions are written first and velocities one frame later, because velocities are
        // derived from those positions relative to this transform.
        CopyStartPositions(ref particles);
	    yield return 0;
        SetInitialVelocity(ref particles);
        particleEmitter.particles = particles;
        yield return 0;
        ready = true;
	}
	
	IEnumerator ReStartTrail() {

        end_time = Time.time+lifetime*speed_modifier;
        CopyStartPositions(ref particles);
        yield return 0;
        SetInitialVelocity(ref particles);
        particleEmitter.particles = particles;
        yield return 0;

	}
	
	
	public void Reset() {
		StartCoroutine("ReStartTrail");
		// spawn the end particle burst
		if( endPuff != null ) {
			Transform endPuffInstance = (Transform)Instantiate(endPuff);  
			endPuffInstance.parent = transform;
		}
	}

    public void Explode() {
        speed_modifier = 5.0f;
        Reset();
    }
	
	// sets the initial velocity for the particle system
	void SetInitialVelocity(ref Particle[] particles) {
		velocities = new Vector3[numberOfParticles];

				
		// the systems velocity is added to the initial velocity
		Vector3 system_velocity = Vector3.zero;
		if(m_rigidbody != null)
		{
			system_velocity = m_rigidbody.velocity * inheritedVelocity;
		}
		
		int particle_i = 0;
		for(int i = 0; i < numberOfParticles; i++)
		{
			// Worked example: a particle 0.5 units out along x with start_velocity 4 and no
			// rigidbody gives (2,0,0) here, whose speed of 2 the particle keeps along a sideways
			// vector below.
			velocities[i] = (particles[particle_i].position - transform.position) * start_velocity + system_velocity;
			
			// make an orthonormal matrix using up on the axis of velocity to get the two sideways vectors
			Vector3 Z = velocities[i].normalized;
			Vector3 X = Vector3.Cross(Z, Vector3.right);
			Vector3 Y = Vector3.Cross(Vector3.up,Z);
			// sometimes our "forward" is parallel to "up", so we should catch that here.
			if(X.sqrMagnitude > Y.sqrMagnitude)
			{
				X.Normalize();
				Y = Vector3.Cross(X,Z);
			}else {
				Y.Normalize();
				X = Vector3.Cross(Z,Y);
			}
			
			// The particle moves along the unit sideways vector Y at the speed of velocities[i].
			particles[particle_i].velocity = Y * velocities[i].magnitude;
			
			particle_i++;
		}
		
	}
	
	void CopyStartPositions(ref Particle[] particles) {
		
		MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		Mesh mesh = meshFilter.mesh;
		
		Vector3[]	vertices	 = mesh.vertices;
		int[]		triangles	 = mesh.triangles;
	      
		start_positions = new Vector3[numberOfParticles];
		velocity_positions = new Vector3[numberOfParticles];
		
		for(int i = 0; i < numberOfParticles; i++)
		{
			// Picks a random triangle; the index is rounded down to a multiple of 3 so that t, t+1
			// and t+2 belong to the same triangle.
			int t = Random.Range(0,triangles.Length/3)*3;
			float u = Random.value;
			float v = Random.value;
			float w = Random.value;
			float s = u + v + w;
			Vector3 p;
			if(s < float.Epsilon)
			{
				// degenerate, set it to original vertex
				p = vertices[triangles[t]];
			}else{
				// we can just do standard texture interpolation for random, in-triangle points
				u /= s;
				// Dividing by the sum makes the weights add to 1, so the point lies inside the
				// triangle, although the spread is not uniform over its area.
				v /= s;
				w /= s;
				p = 
					vertices[triangles[t]]*u+
					vertices[triangles[t+1]]*v+
					vertices[triangles[t+2]]*w;
			}
			Vector3 vp = transform.TransformPoint(p);
			velocity_positions[i] = vp;
			particles[i].position = vp;
			// start_positions keeps mesh-local coordinates, while the particle itself gets world
			// coordinates.
			start_positions[i] = p;
		}
		
	}
}
