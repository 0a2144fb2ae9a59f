/*
 * A jumper that walks the player through a scripted jump by pausing it at three points.
 * StartInroadTutorial waits for speed before entering the in-run stage, where the jumper is slowed
 * near the hill's perfect point until the player takes off; the air stage then freezes motion
 * until the player's accumulated rotation exceeds 30, and the landing stage waits for ground
 * within reach and freezes again until the player lands. While a stage is frozen,
 * overrideBaseUpdate skips the base Update and the global Physics2D.gravity is zero; the saved
 * gravity and velocity are restored when the stage ends.
 */
using System.Collections;
using UnityEngine;

public class TutorialJumperController : JumperController
{
	private TutorialController tutorialController;
	
	private TutorialState tutorialState; 
	/// <summary>
	/// Horizontal distance from the perfect point inside which the in-run overlay appears and the
	/// slowdown applies.
	/// </summary>
	private float onRoadTutorialDistance = 15f;

	private SkiHillController skiHillController;
	private Vector2 skiHillPerfectPosition;
	private bool isAirTutorialActive;
	private bool overrideBaseUpdate;
	private bool isLandingTutorialActive = false;
	private bool inroadTutorialOverlayApeared = false;
	private float tutorialAngleDistance = 0;
	
	new void Start()
	{
		base.Start();
		tutorialController = FindObjectOfType<TutorialController>();
		skiHillController = FindObjectOfType<SkiHillController>();
		skiHillPerfectPosition = skiHillController.getSlopPerfectPoint();
		Debug.Log("PERFECT: " + skiHillPerfectPosition);
	}

	void FixedUpdate()
	{
		base.FixedUpdate();
	}

	new void Update()
	{
		OnTutorialControll();

		if (!overrideBaseUpdate)
		{
			base.Update();
		}
		
		// Runs every frame in the air, so rotation stays within ±30 even when the base update
		// turns the jumper.
		if( jumperState == JumperState.OnAir)
		{
			ClampMaxAngleInTutorial();
		}
	}

	protected void OnTutorialControll() 
	{
		switch(tutorialState) 
		{
			case TutorialState.OnInroadTutorial:
				OnInroadTutorialController();
			break;

			case TutorialState.OnAirTutorial:
				OnAirTutorialController();
			break;			

			case TutorialState.OnLandingTutorial:
				OnLandingTutorial();
			break;
		}
	}

	protected void OnAirTutorialController()
	{	
		if (!isAirTutorialActive) {
			return;
		}

		// The coroutine only waits, so velocity is zeroed here each frame to hold the jumper
		// still.
		rgBody.velocity = Vector2.zero;
		
		// Leaving the stage clears isAirTutorialActive, which lets StartOnAirTutorial's loop end
		// and restore gravity and velocity.
		if(tutorialAngleDistance > 30) 
		{
			OnAirTutorialEnd();
		}
	}

	protected void OnAirTutorialEnd()
	{
		tutorialState = TutorialState.OnLandingTutorial;
		isAirTutorialActive = false;
	}

	protected void OnLandingTutorial()
	{
		// Until ground is detected, the check is repeated every frame.
		if (!isLandingTutorialActive) 
		{
			AllowLandingTutorial();			
			return;
		} 
		else 
		{
			rgBody.velocity = Vector2.zero;
		}
	}

	protected void AllowLandingTutorial()
	{
		// Casts 4 units along the jumper's own down direction, so the ground is detected relative
		// to its current tilt.
		RaycastHit2D raycast = Physics2D.Raycast( transform.position , transform.TransformDirection(Vector2.down), 4f, layerMask );
		

		if (raycast.collider == null) 
		{
			return;
		}

		// The coroutine runs to its first yield right away and sets isLandingTutorialActive, so
		// only one landing coroutine is started.
		StartCoroutine(OnLandingTutorialCorutine());
	}

	private IEnumerator OnLandingTutorialCorutine() 
	{
		Vector2 currentVelocity = rgBody.velocity;
		Vector2 gravity = Physics2D.gravity;
		
		Physics2D.gravity = new Vector2(0, 0);

		tutorialController.ShowOnLandingTutorialOverlay();
		overrideBaseUpdate = true;

		isLandingTutorialActive = true;
		
		while(isLandingTutorialActive) 
		{
			yield return null;
		}

		// The loop ends once OnControllLanding clears the flag, which also moves the state to
		// TutorialPassed.
		isLandingTutorialActive = false;
		overrideBaseUpdate = false;

		tutorialController.HideOnLandingTutorialOverlay();
		
		Physics2D.gravity = gravity;
		rgBody.velocity = currentVelocity;
	}

	protected void OnInroadTutorialController()
	{
		if (jumperState != JumperState.OnInroad) {
			return;
		}

		float distanceToPerfectPosition = Mathf.Abs(transform.position.x - skiHillPerfectPosition.x);
		
		if (distanceToPerfectPosition < onRoadTutorialDistance) 
		{
			if (inroadTutorialOverlayApeared == false)
			{
				tutorialController.ShowOnRoadTutorialOverlay();
				inroadTutorialOverlayApeared = true;
			}

			// Speed is 32 × (1 − clamp((15 − d) / 15, 0.5, 1)): at d = 12 the ratio 0.2 rises to
			// 0.5, giving 16; at d = 3 it is 0.8, giving 6.4; below d = 1 the jumper stops.
			rgBody.velocity = new Vector2(32f, 0) * (1.0f - Mathf.Max(0.5f, Mathf.Min(1.0f, (onRoadTutorialDistance - distanceToPerfectPosition) / onRoadTutorialDistance)));
			if (distanceToPerfectPosition < 1.0f)
			{
				rgBody.velocity = Vector2.zero;
			}
		} 
	}

	public override void OnSkiController(float jumpTimeWsp)
	{
		if (tutorialState != TutorialState.OnInroadTutorial) {
			return;
		}

		// Take-off is accepted only after the slowdown has brought speed to 2 or below, that is
		// close to the perfect point.
		if (rgBody.velocity.x > 2.0f){
			return;
		}

		tutorialState = TutorialState.OnAirTutorial;

		Debug.Log("OVERIDE");
		
		
		tutorialController.HideOnRoadTutorialOverlay();
		rgBody.velocity = new Vector2(32f, 0);
		// The jump is forced to a full-strength factor of 1 at a fixed speed of 32, whatever the
		// player's timing.
		base.OnSkiController(1.0f);

		if (tutorialController != null)
		{
			tutorialController.OnJumperJump();
		}

		StartCoroutine(StartOnAirTutorial());
	}


	private IEnumerator StartOnAirTutorial()
	{
		yield return new WaitForSeconds(1.5f);

		Vector2 currentVelocity = rgBody.velocity;
		// The velocity restored after the air stage has half its vertical part, saved before
		// gravity is switched off.
		currentVelocity.y = currentVelocity.y * 0.5f;
		Vector2 gravity = Physics2D.gravity;

		Physics2D.gravity = new Vector2(0, 0);

		tutorialController.ShowOnAirTutorialOverlay();
		overrideBaseUpdate = true;

		isAirTutorialActive = true;
		tutorialAngleDistance = 0;

		while(isAirTutorialActive) 
		{
			yield return null;
		}

		overrideBaseUpdate = false;
		tutorialController.HideOnAirTutorialOverlay();
		Physics2D.gravity = gravity;
		rgBody.velocity = currentVelocity;
	}

	public override void OnControllLanding() 
	{
		if(!isLandingTutorialActive)
		{
			return;
		}

		isLandingTutorialActive = false;
		// TutorialPassed has no case in OnTutorialControll, so the tutorial stops stepping in
		// after this landing.
		tutorialState = TutorialState.TutorialPassed;
		base.OnControllLanding();
	}

	public override void OnControllCharacterInAir(float mouseDistance)
	{
		if (isAirTutorialActive)
		{
			// Movement in both directions counts toward the 30 needed to end the air stage.
			tutorialAngleDistance += Mathf.Abs(mouseDistance) * pixelToAngle;
		}

		base.OnControllCharacterInAir(mouseDistance);
		ClampMaxAngleInTutorial();
	}

	public void ClampMaxAngleInTutorial() 
	{
		float angle = getFormatedAngleWithSign();
		angle = Mathf.Clamp(angle, -30, 30);
		transform.eulerAngles = new Vector3(0.0f, 0.0f, angle);
	}

	protected float getFormatedAngleWithSign()
	{
		float angleWithSign;

		// Maps the 0–360 Unity angle to a signed one: 20 stays 20 and 350 becomes −10, so the ±30
		// clamp works both ways.
		if (transform.eulerAngles.z < 180.0f)
		{
			angleWithSign = transform.eulerAngles.z;
		}
		else
		{
			angleWithSign = transform.eulerAngles.z - 360.0f;
		}

		return angleWithSign;
	}

	public override void OnStartSkiController()
	{
		Debug.Log("Start override");
		base.OnStartSkiController();
		StartCoroutine(StartInroadTutorial());
	}

	private IEnumerator StartInroadTutorial()
	{
		while(true)
		{
			// Polls every frame until horizontal speed exceeds 2.1; only then can OnSkiController
			// accept a take-off.
			if (rgBody.velocity.x > 2.1f){
				tutorialState = TutorialState.OnInroadTutorial;
				break;
			}

			yield return null;
		}
	}
}
