/*
 * Draws a short-lived lightning effect on one LineRenderer. Awake picks a random number of bolts,
 * gives each a start point, direction, bend velocity, lifetime and ray range, and schedules the
 * object's destruction. Each Update drifts the object randomly, bends every live bolt and raycasts
 * it. It then rebuilds the line from the bolts that hit something, adds jittered vertices along
 * each hit segment, emits particles there and stretches the texture by the total length traced.
 */
using UnityEngine;
using System.Collections;

public class LightingScript : MonoBehaviour
{
	public LineRenderer line;
	public ParticleEmitter[] particleEffects;
	public bool emit = true;
	public bool stopOnNoParent;
	public float myRandomMovement;
	private Vector3 myVelocity; 
	private Vector3 myAcceleration; 
	public float followAmount;
	public float countMin;
	public float countMax;
	public float lifetimeMin;
	public float lifetimeMax;
	public float downProbability;
	public float minVelocity;
	public float maxVelocity;
	public float rangeMin;
	public float rangeMax;
	public float vertexDistance;
	public float vetexWander;
	public float textureStretch;
	public float particleHitNormalVelocity;
	private int count;
	private Vector3[] positions;
	private Vector3[] directions;
	private Vector3[] velocities;
	private float[] lifetimes;
	private float[] ranges;
	private RaycastHit hit;
	
	void Awake()
	{
		// The cast truncates, so countMax is reached only if the random value lands exactly on it.
		count = (int)Random.Range(countMin, countMax);
		positions = new Vector3[count];
		directions = new Vector3[count];
		velocities = new Vector3[count];
		lifetimes = new float[count];
		ranges = new float[count];
		
		for(int i=0; i<count; i++)
		{
			positions[i] = transform.position;
			
			Vector3 dir = Random.insideUnitSphere + transform.TransformDirection(Vector3.up)*downProbability;
			directions[i] = dir;
			// The velocity points roughly against the start direction, so the bolt bends back over
			// time as the velocity is added to the direction each frame.
			velocities[i] = (-dir + Random.insideUnitSphere) * Random.Range(minVelocity, maxVelocity);
			
			lifetimes[i] = Random.Range(lifetimeMin, lifetimeMax);
			ranges[i] = Random.Range(rangeMin, rangeMax);
		}
		
		StartCoroutine(KillLater());
	}
	
	IEnumerator KillLater() {
		// lifetimeMax bounds every bolt's lifetime, so all bolts have expired by the time the
		// object is destroyed.
		yield return new WaitForSeconds(lifetimeMax);
		Destroy(gameObject);
	}
	
	void Update ()
	{
		if(emit)
		{
			if(stopOnNoParent)
			{
				// Once the object has no parent, emit turns off and nothing here turns it back on.
				if(!transform.parent)
				{
					emit = false;
				}
			}
		}
		
		// Random kicks build up in acceleration, which feeds velocity, which feeds position, so
		// the drift is smooth rather than jittery.
		myAcceleration += ( Random.insideUnitSphere * myRandomMovement ) * Time.deltaTime;
		myVelocity += myAcceleration * Time.deltaTime;
		transform.position += myVelocity * Time.deltaTime;
		
		float distance = 0f;
		int vertex = 0;
		// The line is rebuilt from nothing each frame, so bolts that miss or expire simply vanish.
		line.SetVertexCount(0); //Clear positions
		
		for (int i=0; i<count; i++) {
			//Decrement lifetime
			lifetimes [i] -= Time.deltaTime; 
			
			//Create bolt
			if (lifetimes [i] > 0f) {
				if(emit || Vector3.Distance (positions [i], transform.position) > 0.1){
					// At a rate of followAmount per second, the bolt's origin snaps back to the
					// moving object.
					if (followAmount*Time.deltaTime > Random.value)
						positions [i] = transform.position;
				}
				
				directions [i] += velocities [i] * Time.deltaTime;
				
				if(emit || Vector3.Distance (positions [i], transform.position) > 0.1){
					if (Physics.Raycast (positions [i], directions [i], out hit, ranges [i])) {
						distance += hit.distance * 2f ;
						//Lengthwise divisions based on vertexDistance
						int divisions = (int)Mathf.Round (hit.distance/vertexDistance);
						vertex++;
						int middle = vertex;
						vertex += divisions*2;
						
						//Add a random position to first
						line.SetVertexCount(vertex);
						// When divisions is 0, only this origin vertex is added, and newPos stays
						// at hit.point.
						line.SetPosition(middle-1, positions[i] + Random.onUnitSphere*0.01f);
						
						
						int end = middle+divisions*2;
						Vector3 newPos = hit.point;
						for (int n=0; n<divisions; n++) {
							float lerp = (float)(n+1)/(float)divisions;
							newPos = Vector3.Lerp(positions[i], hit.point, lerp) + Random.insideUnitSphere*vetexWander;
							
							//Two vertices in the middle (parralel)
							line.SetPosition(middle, newPos + Random.onUnitSphere*0.01f);
							line.SetPosition(end-1, newPos + Random.onUnitSphere*0.01f);
							
							middle++;
							end--;
						}
						
						foreach (ParticleEmitter emitter in particleEffects) {
							if (emitter) {
								// The per-second emission range is scaled by the frame time and
								// truncated. For example, 30–60 per second at 0.02 s gives 0 or 1
								// particles.
								int emitCount = (int)Random.Range(emitter.minEmission*Time.deltaTime, emitter.maxEmission*Time.deltaTime);
								for (int e=0; e<emitCount; e++) {
									Vector3 hitNormalVel = hit.normal*particleHitNormalVelocity;
									Vector3 rndVelocity = new Vector3(
										Random.Range(-emitter.rndVelocity.x/2, emitter.rndVelocity.x/2), 
										Random.Range(-emitter.rndVelocity.y/2, emitter.rndVelocity.y/2), 
										Random.Range(-emitter.rndVelocity.z/2, emitter.rndVelocity.z/2)
									);
									
									rndVelocity += hitNormalVel;
									float rndSize = Random.Range(emitter.minSize, emitter.maxSize);
									float rndEnergy = Random.Range(emitter.minEnergy, emitter.maxEnergy);
									// newPos is the last interpolated point, which is the hit
									// point plus wander.
									emitter.Emit (newPos, rndVelocity, rndSize, rndEnergy, Color.white);
								}
							}
						}

					}
				}
			}
		}
		
		// Only the horizontal scale changes: the total traced length divided by textureStretch.
		// The existing vertical scale is kept.
		line.renderer.material.mainTextureScale = new Vector2(distance/textureStretch, line.renderer.material.mainTextureScale.y);
	}
}
