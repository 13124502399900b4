using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private int maximumHealth;
    public float maximumTimestopEnergy;
    public bool doubleJumpEnabled;

    [Header("Stuff, that has to be public, don't change those")]
    public int currentHealth;
    public GameObject currentCheckpoint;
    public float currentTimestopEnergy;
    public bool inputEnabled = true;
    public float horizontalControlStickInputLeft;
    public float verticalControlStickInputLeft;
    public bool jumpPressed;
    public bool dashPressed;

    private GameObject player;
    private Vector3 playerStartPosition;

    void Awake()
    {
        currentHealth = maximumHealth;
    }

    void Start()
    {
        player = GameObject.FindWithTag("Player");
        playerStartPosition = player.transform.position;
    }

    void Update()
    {
        // With input off the stick reads 0 and no press is taken.
        horizontalControlStickInputLeft = inputEnabled ? Input.GetAxis("Horizontal") : 0f;
        verticalControlStickInputLeft = inputEnabled ? Input.GetAxis("Vertical") : 0f;
        // CharacterMove clears the presses once it has read them.
        if (inputEnabled && Input.GetButtonDown("Jump"))
        {
            jumpPressed = true;
        }
        if (inputEnabled && Input.GetButtonDown("Dash"))
        {
            dashPressed = true;
        }
    }

    public void LoseHealth(int damage)
    {
        currentHealth -= damage;
        if (currentHealth <= 0)
        {
            // Back at the current checkpoint, or where the player started when none was reached.
            player.transform.position = currentCheckpoint != null ? currentCheckpoint.transform.position : playerStartPosition;
            player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            currentHealth = maximumHealth;
        }
    }

    public void SetCheckpoint(GameObject checkpoint)
    {
        currentCheckpoint = checkpoint;
    }
}
