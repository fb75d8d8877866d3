/*
 * Drives the player ship. While the pointer is held with an anchor in range the ship swings around
 * that anchor, and otherwise it flies forward along its local up axis, speeding up to topSpeed.
 * Update reads input, moves the ship, records its position, then turns the ship toward the heading
 * taken from the recorded positions. Distance in metres is written to GameVariables as the ship
 * climbs, and touching an anchor point or a boundary ends the round through GameController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
	public GameController gc;
	public float maxSwingDistance;
	float previousDistance;
	public GameObject meshForPointingDir;
	private float anchorAndShipRotationDir;
	public GameObject boundaryGameObject;
	private BoxCollider[] boundaryColliders;
	public bool boundaryCollidersOn;

	public float shipRotationSpeed;
	private Transform playerTrans;
	public ShipMode ourShipMode;

	private float accel = .25f;
	private float speed;
	public float topSpeed;

	public GameObject playerGibs;
	
	public AnchorSeeking anchSeeker;

	/// <summary>
	/// Holds up to maxQueueSize recent positions, and the oldest of them gives the heading used to
	/// turn the ship.
	/// </summary>
	public Queue<Vector3> positionQueue = new Queue<Vector3>();
	public int maxQueueSize;

	public bool releasedKey;
	public bool anchored;
	private float rotationSpeedMulti;
	private float distanceToAnchor;
	private float literalDistanceTraveled;
	
	public int anchorPathCirclesCount;
	public GameObject anchorCirclePathSprite;
	List<GameObject> anchorCirclePathSpriteObjects;

	AnchorRotation anchorRotateObjectRef;
	
	public SimpleCameraShake camShake;
	public ChromaticAberration chromoAb;
	public GameObject deathParticles;

	public GameObject lRSourceImage;
	public GameObject lRDestinationImage;
	public LineRenderer lR;

	public bool stopUpdatingDistance = false;

	public Rigidbody shipRigidbody;
	
	private Vector3 direction = new Vector3(0, 0, 0);
	
	void Start ()
	{
		shipRigidbody = GetComponent<Rigidbody>();
		
		playerTrans = transform;
		GameObject currentShipPrefab = SpaceShipTable.equipSpaceShip.model;

		// The equipped ship model is spawned as a child and becomes the mesh whose axes decide the
		// swing direction.
		meshForPointingDir = Instantiate(currentShipPrefab);
		meshForPointingDir.transform.parent = transform;
		meshForPointingDir.transform.localPosition = Vector3.zero;
		meshForPointingDir.transform.localScale = Vector3.one;

		anchorCirclePathSpriteObjects = new List<GameObject>();
		for (int i = 0; i < anchorPathCirclesCount; i++)
		{
			// Spare circle sprites are parked at y -50, out of play, until a swing places them.
			GameObject anchPathPoint = Instantiate(anchorCirclePathSprite, new Vector3(0, -50, 0), Quaternion.identity);
			anchorCirclePathSpriteObjects.Add(anchPathPoint);
		}
		
		boundaryCollidersOn = true;
		anchSeeker = GetComponent<AnchorSeeking>();
		boundaryColliders = boundaryGameObject.GetComponentsInChildren<BoxCollider>();
		// Only the first two box colliders under the boundary object are toggled, so it needs at
		// least two.
		for (int i = 0; i < 2; i++)
		{
			boundaryColliders[i].enabled = true;
		}

		ourShipMode = ShipMode.ShipReady;
	}
	
	private void ActivatePathCirclingSprites(float radius)
	{
		float stagger = -2.25f;
		float xPos;
		float yPos;
		Transform anchorPointTransform = null;

		if (anchSeeker.selectedTarget != null)
		{
			anchorPointTransform = anchSeeker.selectedTarget;
		}
		else
		{
			anchorPointTransform = null;
		}


		// Angles are in degrees: the first equals the circle count and the rest are evenly spaced,
		// so 12 circles sit at 12, 42, 72 and so on. Sin on x and cos on y put 0 degrees straight
		// above the anchor.
		float angle = anchorPathCirclesCount;
		for (int i = 0; i < anchorPathCirclesCount; i++)
		{
			if (anchorPointTransform != null)
			{
				xPos = Mathf.Sin(Mathf.Deg2Rad * angle) * radius + anchorPointTransform.position.x;
				yPos = Mathf.Cos(Mathf.Deg2Rad * angle) * radius + anchorPointTransform.position.y;


				anchorCirclePathSpriteObjects[i].transform.position = new Vector3(xPos, yPos, stagger);
				angle += 360f / anchorPathCirclesCount;
			}
		}
	}

	public void DeactivatePathCirclingSprites()
	{
		for (int i = 0; i < anchorPathCirclesCount; i++)
		{
			anchorCirclePathSpriteObjects[i].transform.position = new Vector3(0, -50, 0);
		}
	}

	public void ChangeBoundaryState()
	{
		for (int i = 0; i < 2; i++)
		{
			if (boundaryCollidersOn)
			{
				boundaryColliders[i].enabled = boundaryCollidersOn;
			}
			else
			{
				boundaryColliders[i].enabled = boundaryCollidersOn;
			}
		}
	}

	public void CheckDistanceCovered()
	{
        if (transform.position.y >= 0)
        {
            literalDistanceTraveled = transform.position.y;

            if (literalDistanceTraveled > previousDistance + 0.5f)
            {
                // Each 4 units of height count as one metre, truncated, so y 41 records 10. The
                // value only changes after the ship climbs more than 0.5 units past the last
                // recorded height.
                float newDist = (literalDistanceTraveled / 4);
                GameVariables.playerDistanceVar = (int)newDist;
                previousDistance = literalDistanceTraveled;
            }
        }
	}

    private void MonitorMouseOrTouchInput()
    {
		if(GameVariables.gameHasStarted)
		{
			// Holding the pointer off the UI starts a swing only when an anchor is selected and
			// within maxSwingDistance; otherwise the mode stays as it is.
			if (Input.GetMouseButton(0) == true && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() == false)
			{
				if (anchSeeker.selectedTarget != null)
				{
					GetDirectionFromPointingAngle(meshForPointingDir.transform.up, meshForPointingDir.transform.forward, anchSeeker.selectedTarget);
				
					distanceToAnchor = Vector3.Distance(transform.position, anchSeeker.selectedTarget.position);

					if (distanceToAnchor < maxSwingDistance)
					{
						ActivatePathCirclingSprites(distanceToAnchor);
						ourShipMode = ShipMode.ShipRotating;
						
						Anchor anch = anchSeeker.selectedTarget.GetComponent<Anchor>();
						if (anch != null)
						{
							anch.StartRotate(anchorAndShipRotationDir);
						}
					
						// Boundaries are switched off for the whole swing and switched back on
						// when the pointer is released.
						boundaryCollidersOn = false;
						ChangeBoundaryState();
					}
				}
			}
			else
			{
				if (anchSeeker.selectedTarget != null)
				{
					Anchor anch = anchSeeker.selectedTarget.GetComponent<Anchor>();
					if (anch != null)
					{
						anch.StopRotate();
					}
				}

				ourShipMode = ShipMode.ShipFlyingForward;
				boundaryCollidersOn = true;
				ChangeBoundaryState();
			
				DeactivatePathCirclingSprites();
			
				releasedKey = true;
			}
		}
    }

    private void FlyOrRotate()
    {
        if (ourShipMode == ShipMode.ShipFlyingForward)
        {
            lR.enabled = false;
            lRSourceImage.SetActive(false);
            lRDestinationImage.SetActive(false);

            anchored = false;

            if (speed < topSpeed)
            {
                // Acceleration is per frame, not per second: from 0 with a topSpeed of 10, full
                // speed takes 40 frames.
                speed += accel;
            }
            else
            {
                speed = topSpeed;
            }

			// Movement follows the ship's own up axis, which RotateTowardsDirection keeps pointed
			// along the heading.
			direction = Vector3.up * speed * Time.deltaTime;
			playerTrans.Translate (direction, Space.Self);

            if (!stopUpdatingDistance)
            {
                CheckDistanceCovered();
            }
        }

        if (ourShipMode == ShipMode.ShipRotating)
        {
            if (anchSeeker.selectedTarget != null)
            {
                distanceToAnchor = Vector3.Distance(playerTrans.position, anchSeeker.selectedTarget.position);

                if (distanceToAnchor < maxSwingDistance)
                {
                    lR.enabled = true;
                    // The ship end of the tether uses z -3.15, while the anchor end keeps the
                    // anchor's own z.
                    lR.SetPosition(0, new Vector3(playerTrans.position.x, playerTrans.position.y, -3.15f));
		
					if (anchSeeker.selectedTarget != null)
					{
		            	lR.SetPosition(1, anchSeeker.selectedTarget.position);
					}

                    lRSourceImage.transform.position = playerTrans.position;
                    lRDestinationImage.transform.position = anchSeeker.selectedTarget.position;
                    lRSourceImage.SetActive(true);
                    lRDestinationImage.SetActive(true);

                    anchored = true;

                    if (anchSeeker.selectedTarget != null && anchored)
                    {
                        releasedKey = false;
                        GetRotationSpeedFromDistance(distanceToAnchor);
                        RotateAroundAnchor(anchSeeker.selectedTarget);
                    }
                }
                else
                {
                    // Drifting or being swung out of range switches back to forward flight from
                    // the next frame.
                    ourShipMode = ShipMode.ShipFlyingForward;
                }
            }
            else
            {
                ourShipMode = ShipMode.ShipFlyingForward;
            }
        }
    }

    void Update()
    {
        // AddCurrentShipPosition runs before RotateTowardsDirection, so the queue is never empty
        // when GetShipDirection peeks at it.
        MonitorMouseOrTouchInput();
        FlyOrRotate();
        
        AddCurrentShipPosition();
        
        RotateTowardsDirection();
    }
	
        
    void RotateTowardsDirection()
    {
        Vector3 direction = GetShipDirection();
        
        if( direction.sqrMagnitude != 0 )
        {
            // LookRotation with world forward as the view axis and the heading as up turns the
            // ship's local up toward its motion.
            Quaternion newRot = Quaternion.LookRotation( Vector3.forward, direction );
            transform.rotation = Quaternion.Slerp( transform.rotation, newRot, Time.deltaTime * shipRotationSpeed );
        }
    }
	
	public void RotateAroundAnchor(Transform trans)
	{
		// The rate is 230 degrees per second times the distance multiplier, so 1.5 gives 345, with
		// the sign set by the swing direction.
		transform.RotateAround(trans.position, Vector3.forward, anchorAndShipRotationDir * 230 * rotationSpeedMulti * Time.deltaTime);
	}

	public void GetDirectionFromPointingAngle(Vector3 shipForward, Vector3 up, Transform anchTrans)
	{
		Vector3 relative = anchTrans.position - meshForPointingDir.transform.position;
		// The two parameters receive the mesh's up and forward axes. For a ship heading up with
		// the anchor to its right, the cross is (0,0,-1), its dot with forward is negative and the
		// result is -1, a clockwise swing that carries the ship on upward.
		Vector3 cross = Vector3.Cross(shipForward, relative);
		float dot = Vector3.Dot(cross, up);
				
		if (dot > 0f)
		{
			anchorAndShipRotationDir = 1;
		}
		else if (dot < 0f)
		{
			anchorAndShipRotationDir = -1;
		}
		else
		{
			// An anchor straight ahead or straight behind gives a zero dot and falls back to -1.
			anchorAndShipRotationDir = -1f;
		}
	}

	void OnTriggerEnter (Collider col)
	{
		if (col.CompareTag ("AnchorPoint") || col.CompareTag ("Boundary"))
		{
			CollideWithObstacle();
		}
	}

	public void OnDisable()
	{
		CancelInvoke();
	}
	
	public void CollideWithObstacle()
	{
		lRDestinationImage.SetActive(false);
		lRSourceImage.SetActive(false);

		DeactivatePathCirclingSprites();

		// GameController's finish-line and camera work starts before this object is deactivated.
		// The game-over menu is invoked on gc, so the CancelInvoke in OnDisable does not cancel
		// it.
		gc.CallFinishLine(transform.position.y);
		gc.endHeightText.text = GameVariables.playerDistanceVar.ToString() + "m";
		
		SoundManager.instance.PlaySound(SoundManager.SoundType.SFX, SoundManager.SFXName.spaceship_die.ToString(),  false);
		
		if (deathParticles != null)
		{
			Instantiate(deathParticles, transform.position + new Vector3(0, 0, -20), Quaternion.identity);
		}

		chromoAb.StartAberration();
		
		camShake.startPos = camShake.shakeCam.position;
		camShake.StartShake();

		Quaternion shipRot = meshForPointingDir.transform.rotation;
		Instantiate(playerGibs, transform.position, shipRot);

		gameObject.SetActive(false);
		
		gc.SetPlayerPrefsDataAtRoundEnd();
		
		GameController.Instance.isGameOver = true;
		
		gc.ActivateGameOverMenu(1.5f);
	}

	private void AddCurrentShipPosition()
	{
		if (positionQueue.Count >= maxQueueSize)
		{
			positionQueue.Dequeue();
		}
		
		positionQueue.Enqueue(transform.position);
	}

	public Vector3 GetShipDirection()
	{
		Vector3 headingDir = transform.position - positionQueue.Peek();

		return headingDir;
	}

    public void DestroyShip()
    {
        // The object, with its Update, stays live for 4 s before Unity destroys it.
        Destroy(gameObject, 4f);
    }

	public void GetRotationSpeedFromDistance(float dist)
	{
		// The distance is truncated and closer anchors swing faster, so 3.8 uses 1.5. A distance
		// of 11 or more matches no case and keeps the previous multiplier.
		switch ((int)dist)
		{
		case 0:
			rotationSpeedMulti = 3f;
			break;
		case 1:
			rotationSpeedMulti = 3f;
			break;
		case 2:
			rotationSpeedMulti = 2.2F;
			break;
		case 3:
			rotationSpeedMulti = 1.5F;
			break;
		case 4:
			rotationSpeedMulti = 1.3F;
			break;
		case 5:
			rotationSpeedMulti = 1.05F;
			break;
		case 6:
			rotationSpeedMulti = .95F;
			break;
		case 7:
			rotationSpeedMulti = .85F;
			break;
		case 8:
			rotationSpeedMulti = .75F;
			break;
		case 9:
			rotationSpeedMulti = .65F;
			break;
		case 10:
			rotationSpeedMulti = .55F;
			break;
		}
	}
}
