/*
 * Drives a spinning 2D player body that stays at its starting local x and is clamped between local
 * y -3 and 3. A touch or the Jump button adds upward force when the body is grounded, the level is
 * not paused and no jump started in the last 0.1 seconds. Contact with a trigger whose name
 * contains "Spike" calls GameOver; other trigger scripts write the switch flags.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class Character : MonoBehaviour
{
    public LevelController levelContoller;
    public bool grounded;
    public Transform graundCheck;
    public LayerMask whatIsGround;
	public bool canSwitch = true;
	public bool canSwitchUp = true;
	public bool canSitchDown = true;
	public Rigidbody2D playerBody;
    public Collider2D playerCollider;
    public bool freezY;
    private float xPosition;

    private bool canJump = true;
    public float jumpForce = 400f;
    public float groundRadius = 0.2f;

    private float angle;
    public float rotationSpeed = 180f;
	
	private void Start()
	{
        xPosition = transform.localPosition.x;
	}

	private void FixedUpdate()
	{
        // Grounded also needs vertical speed under 0.2, so a body still rising past a platform
        // cannot jump again.
        grounded = Physics2D.OverlapCircle(graundCheck.position, groundRadius, whatIsGround) && GetComponent<Rigidbody2D>().velocity.y < 0.2f;
        // The angle keeps accumulating, so the body turns clockwise at rotationSpeed degrees per
        // second without stopping.
        angle -= Time.deltaTime * rotationSpeed;
        GetComponent<Rigidbody2D>().MoveRotation(angle);
    }
    private void Update()
    {
        transform.localPosition = new Vector3(xPosition, transform.localPosition.y, 0);

        if (transform.localPosition.y < -3)
        {
            playerBody.isKinematic = true;
            // A body that drops below -3 is put back at -2.87, just inside the limit, so it is not
            // caught again on the next frame.
            transform.localPosition = new Vector3(transform.position.x, -2.87f, 0);
            Debug.Log("Min");
            playerBody.isKinematic = false;
        }
        if (transform.localPosition.y > 3)
        {
            playerBody.isKinematic = true;
            transform.localPosition = new Vector3(transform.position.x, 2.87f, 0);
            Debug.Log("Max");
            playerBody.isKinematic = false;
        }
            int touchCount = 0;

        foreach (var item in Input.touches)
        {
            // Touches over UI elements are skipped so that pressing a button does not also jump.
            if (!EventSystem.current.IsPointerOverGameObject(item.fingerId))
            {
                if (item.phase == TouchPhase.Began)
                {
                    if (!levelContoller.gamePaused && grounded)
                    {
                        touchCount++;
                    }
                }
            }
        }

        if (touchCount != 0 || Input.GetButtonDown("Jump"))
        {
            if (!levelContoller.gamePaused && grounded && canJump)
            {
                GetComponent<AudioSource>().Play();
                // Clearing canJump for 0.1 seconds stops one press from triggering several jumps
                // across frames.
                StartCoroutine(PauseDelay());
                playerBody.AddForce(new Vector2(0, jumpForce));
            }
        }
    }

    public IEnumerator PauseDelay()
    {
        canJump = false;
        yield return new WaitForSeconds(0.1f);
        canJump = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name.Contains("Spike"))
        {
            levelContoller.GameOver();
        }
    }
}
