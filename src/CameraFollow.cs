/*
 * Each physics step either follows the player and widens or narrows the orthographic view by
 * movement state, or, in boss fight mode, starts a coroutine that glides the camera to a scene
 * marker and zooms out to size 6. Start caches the player, its Rigidbody2D and CharacterMove, the
 * camera's starting size and the marker position, which stays at the origin if no marker exists.
 * The cameraAdjusting flag stops that coroutine from being started again on later steps.
 */
using System.Collections;
using UnityEngine;

public class CameraFollow : MonoBehaviour 
{
	[Header("Variables, that need to be set before launch")]
	[SerializeField] private float cameraSpeed;
	[SerializeField] private float scaleSpeed;
	[SerializeField] private float camSizeIncreaseWhileMoving;
	[SerializeField] private float camSizeIncreaseWhileInAir;
    public bool bossFightMode;//тру фолс переключение

	[Header("Stuff, that has to be public, don't change those")]
	public bool easterEggMode;						//Finding Bossfighting follow-thing in scene
	public GameObject followThis;					//Penguin for all Bosses

	private Rigidbody2D playerRigidbody;
	private float yOffset;							//Needed because of the neck
	private Camera ownCamera;
	private float cameraStartSize;
	private float scaleFactor;
	private CharacterMove playerMovementScript;
	private Transform player;
	private Vector3 bossfightPosition;				//For all bossfights but easterEgg
	private bool cameraAdjusting;	
	
	private void Start()
	{
		player = GameObject.FindGameObjectWithTag ("Player").transform;
		transform.position = player.position + new Vector3 (0f, yOffset, -10f);
		playerRigidbody = player.GetComponent<Rigidbody2D> ();
		ownCamera = GetComponent<Camera> ();
		cameraStartSize = ownCamera.orthographicSize;
		playerMovementScript = player.gameObject.GetComponent<CharacterMove> ();
		if (GameObject.Find ("CameraBossfightPosition") != null) {
			bossfightPosition = GameObject.Find ("CameraBossfightPosition").transform.position;
		}
	}

	private void FixedUpdate()
	{
		if (!bossFightMode) 
		{
			ChangeCamSize ();
			FollowPlayer ();
		} 
		else if(!cameraAdjusting)
		{	
			StartCoroutine (AdjustCameraForBossfight ());
		}
	}

	private void ChangeCamSize()
	{
		// Running faster than 5 units per second on ground not tagged Platform uses the moving
		// increase.
		if((Mathf.Abs(playerRigidbody.velocity.x) > 5f && playerMovementScript.grounded && playerMovementScript.currentGround.tag != "Platform"))
		{
			scaleFactor = camSizeIncreaseWhileMoving;
		}
		else if (!playerMovementScript.grounded || playerMovementScript.currentGround != null && playerMovementScript.currentGround.tag == "Platform")
		{
			scaleFactor = camSizeIncreaseWhileInAir;
		}
		else
		{
			scaleFactor = 0f;
		}
		// The size steps by scaleSpeed per second toward the start size plus scaleFactor and is
		// never shrunk below the start size.
		if(ownCamera.orthographicSize < cameraStartSize + scaleFactor)
		{
			ownCamera.orthographicSize += Time.deltaTime * scaleSpeed;
		}
		else
		{
			ownCamera.orthographicSize -= Time.deltaTime * scaleSpeed;
			if(ownCamera.orthographicSize < cameraStartSize)
			{
				ownCamera.orthographicSize = cameraStartSize;
			}
		}
	}

	private void FollowPlayer()
	{
		if (!easterEggMode) 
		{
			// The lerp fraction scales with distance to the player, so the camera catches up
			// faster the further behind it is; z of -10 keeps it in front of the scene.
			transform.position = Vector3.Lerp (transform.position, player.position + new Vector3 (0f, yOffset, -10f), cameraSpeed * (player.transform.position - transform.position).magnitude * Time.deltaTime);
		} 
		else 
		{
			transform.position = followThis.transform.position + new Vector3 (0f, 0f, -10f);
		}

	//Align Camera with the player when moving downwards
		if (playerRigidbody.velocity.y < -3f) 
		{
			// For example, a fall speed of -8 gives 3 - 4 = -1, shifting the view below the
			// player; the new offset takes effect on the next step.
			yOffset = 1.5f + playerRigidbody.velocity.y / 2 + 1.5f;
		} 
		else 
		{
			yOffset = 1.5f;
		}
	}

	public IEnumerator AdjustCameraForBossfight()
	{
		cameraAdjusting = true;
		// Moves at 8 units per second and grows 1 per second until within 0.1 of the marker with
		// size at least 6, then snaps both exactly.
		while ((transform.position - bossfightPosition).magnitude > 0.1f || ownCamera.orthographicSize < 6f) 
		{
			ownCamera.orthographicSize += Time.deltaTime * 1f;
			if((transform.position - bossfightPosition).magnitude > 0.1f)
			{
				transform.position = Vector3.MoveTowards(transform.position, bossfightPosition, Time.deltaTime * 8f);
			}
			yield return null;
		}
		ownCamera.orthographicSize = 6f;
		transform.position = bossfightPosition;
	}
}
