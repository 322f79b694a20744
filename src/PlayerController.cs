/*
 * Moves the player forward along z at the environment's game speed while canMove is set, and ends
 * the run when it falls below y 1.7. Initialize readies the body as kinematic and makes it the
 * camera target. StartGame frees the body and ramps speedMult from 0 to 1 over two seconds, and
 * ResetToDefaults returns the player to the origin for pooling. Boost events swap the exhaust and
 * boost particles and change their simulation speed, and the tutorial status zeroes movement
 * through extraOperationSpeedMult.
 */
using UnityEngine;
using System.Collections;
using LostPolygon.SwiftShadows;

public class PlayerController : MonoBehaviour, IResetToDefaults
{
	/// <summary>
	/// Holds 0 during the tutorial and 1 otherwise, so it stops or allows movement as a plain
	/// factor.
	/// </summary>
	private int extraOperationSpeedMult 					= 1;

	public ParticleSystem ExhaustFX, BoostFX;
	public SwiftShadow shadowScript;
	private bool canMove 									= false;
	private Rigidbody rb;
	
	private bool isEnd										= false;
	
	/// <summary>
	/// Exposed through SpeedMult for CameraFollow; a boost start sets it straight to 1.
	/// </summary>
	private float speedMult					                = 0;
	public float SpeedMult { get { return speedMult; } }

	private EnvironmentGenerator envGen;

	/// <summary>
	/// Boost particles run at 10 times speed while boosting and drop to 5 as the boost ends.
	/// </summary>
	private const float boostSimSpeedMax 					= 10f;
	private const float boostSimSpeedMin 					= 5;

	private const float initialWait							= 2f;

	private Quaternion initialRot;
	private MeshRenderer mr;
	private ParticleSystem[] BoostFXSS, ExhaustFXSS;

	void Awake()
	{
		rb 													= GetComponent<Rigidbody>();
		envGen 												= VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance;
		initialRot = transform.rotation; 													
		mr 													= GetComponent<MeshRenderer>();
		BoostFXSS 											= BoostFX.GetComponentsInChildren<ParticleSystem>();
		ExhaustFXSS 										= ExhaustFX.GetComponentsInChildren<ParticleSystem>();
	}

	void OnEnable()
	{
		EnvironmentGenerator.onBoostStart 					+= EnvironmentGenerator_onBoostStart;
		EnvironmentGenerator.onBoostEnding 					+= EnvironmentGenerator_onBoostEnding;
		UITutorial.onTutorialStatus 						+= UITutorial_onTutorialStatus;
	}

	void OnDisable()
	{
		EnvironmentGenerator.onBoostStart 					-= EnvironmentGenerator_onBoostStart;
		EnvironmentGenerator.onBoostEnding 					-= EnvironmentGenerator_onBoostEnding;
		UITutorial.onTutorialStatus 						-= UITutorial_onTutorialStatus;
	}

	void UITutorial_onTutorialStatus (bool status)
	{
		if(status)
			extraOperationSpeedMult 						= 0;
		else
			extraOperationSpeedMult 						= 1;
	}

	void EnvironmentGenerator_onBoostEnding ()
	{
		for(int i = 0; i < BoostFXSS.Length; i++)
		{
			ParticleSystem.MainModule _mod 					= BoostFXSS[i].main;
			_mod.simulationSpeed 							= boostSimSpeedMin;
		}

		// This tween serves as a one-second timer, so the boost particles keep running at the
		// lower speed before they stop.
		LeanTween.value(gameObject, 0, 1, 1f).setOnComplete(() => { BoostFX.Stop(); });
		ExhaustFX.Play();
	}
	void EnvironmentGenerator_onBoostStart ()
	{
		// Cancelling stops the StartGame ramp, which could otherwise overwrite speedMult after it
		// is forced to 1 here.
		LeanTween.cancel(gameObject);
		speedMult 												= 1f;
		ExhaustFX.Stop();
		ParticleSystem.MainModule _mod 							= BoostFX.main;
		_mod.simulationSpeed 									= boostSimSpeedMax;
		BoostFX.Play();
	}

	public void Initialize()
	{
		CameraFollow.target 									= transform;
		// The body stays kinematic until StartGame, so the player holds still until the run
		// starts.
		rb.isKinematic 											= true;
		rb.useGravity 											= false;
		rb.velocity 											= Vector3.zero;
		rb.angularVelocity 										= Vector3.zero;
		rb.useGravity 											= true;
		// Die tweens _Alpha from 0 to 1, so setting 0 here restores the starting value on the
		// shared material.
		mr.sharedMaterial.SetFloat("_Alpha", 0);
		ChangeExhaustSimSpace(ParticleSystemSimulationSpace.Local);
		transform.localRotation                                 = initialRot; 		
		mr.sharedMaterial.color 								= Color.white;
	}

	public void StartGame()
	{
		canMove 												= true;
		rb.isKinematic 											= false;
		transform.localRotation                                 = initialRot; 		
		LeanTween.value(gameObject, 0, 1, initialWait).setOnUpdate((float val) => 
			{
				speedMult 										= val;
			}).setEase(LeanTweenType.easeInCubic);
		ChangeExhaustSimSpace(ParticleSystemSimulationSpace.World);
	}

	void Update() 
	{
		if(canMove)
		{
			// For example, a game speed of 10 at 0.02 seconds per frame, with both multipliers at
			// 1, moves the player 0.2 units per frame.
			transform.position 									+= new Vector3(0, 0, 1) * envGen.gameSpeed * Time.deltaTime * speedMult * extraOperationSpeedMult;

			// The isGameInProgress check, together with Die clearing canMove, keeps EndGame from
			// being called again on later frames.
			if(transform.position.y < 1.7f && VELTEREL_WB_Singleton<GameManager>.Instance.isGameInProgress)
			{
				VELTEREL_WB_Singleton<GameManager>.Instance.EndGame(); // Basically end game	
				Die();
			}
		}
	}

	void OnCollisionEnter(Collision col)
	{
		if(!isEnd)
		{
			if(col.gameObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.EnvBlock]))
			{
				// isEnd makes only the first block collision of a run apply the explosion;
				// ResetToDefaults clears it.
				isEnd 										= true;
				Vector3 _deathPos							= transform.position;
				// Pushing from a point one unit below the player, with force 400 and radius 20,
				// throws the player upward.
				_deathPos.y									-= 1;
				rb.AddExplosionForce(400f, _deathPos, 20f);
				if(shadowScript != null)
					shadowScript.enabled 					= false;
			}
		}
	}

	void OnTriggerEnter (Collider col)
	{
		if(col.CompareTag(Tags.TagValues[(int)Tags.GameTags.EnvBlock]))
		{
			VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.currentBlockThePlayerIsIn = col.gameObject;
		}
	}

	void CamShake()
	{
		Camera.main.GetComponent<CameraShake>().ShakeCam(0.5f);
	}

	void Die()
	{
		if(shadowScript != null)
			shadowScript.enabled 						= false;
		canMove 										= false;
		ExhaustFX.Stop();
		LeanTween.value(gameObject, 0, 1, 1f).setOnUpdate((float val)=>
		{
			mr.sharedMaterial.SetFloat("_Alpha", val);
		});
		// Returns the object to the pool after 3 seconds, which leaves time for the 1-second fade.
		StartCoroutine(AutoReturnToPool());
	}

	IEnumerator AutoReturnToPool()
	{
		yield return new WaitForSeconds(3f);
		
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
	}

	void ShowFX()
	{
		GameObject obj 								= VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Misc, "Fragments");
		obj.transform.position 						= transform.position;
	}

	void ChangeExhaustSimSpace(ParticleSystemSimulationSpace simSpace)
	{
		// Local while idle and world during a run, so exhaust particles already emitted stay
		// behind as the player moves.
		for(int i = 0; i < ExhaustFXSS.Length; i++)
		{
			ParticleSystem.MainModule _mod 			= ExhaustFXSS[i].main;
			_mod.simulationSpace 					= simSpace;
		}
	}

	public void ResetToDefaults()
	{
		extraOperationSpeedMult = 1;
		this.canMove 										= false;
		rb.isKinematic 										= true;
		transform.position 									= Vector3.zero;
		transform.localRotation                                 = initialRot; 		
		// Clearing the target stops CameraFollow from following a pooled player.
		CameraFollow.target 								= null;
		this.isEnd 											= false;
		mr.sharedMaterial.SetFloat("_Alpha", 0);
		if(shadowScript != null)
			shadowScript.enabled 					= true;
		LeanTween.cancel(gameObject);
	}
}
