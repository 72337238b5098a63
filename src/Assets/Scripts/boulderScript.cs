/*
 * Launches a boulder that flies in two straight legs: first toward a point raised above the
 * midpoint between its spawn and its target, then down onto the target. On arrival it plays an
 * explosion, switches its collider on and damages what it touches. CreateBoulder sets the target
 * right after instantiating, before Unity calls Start, and Start needs that target to compute the
 * raised point. Update runs CalculateArc every frame after a short launch delay, and removes the
 * object a fixed time after impact.
 */
using UnityEngine;

public class boulderScript : MonoBehaviour {

    public static void CreateBoulder(Vector3 position, Vector3 targetPosition)
    {
        GameObject boulderPrefab = (GameObject) Resources.Load("Prefabs/Boulder");
        GameObject boulder = (GameObject) Instantiate(boulderPrefab, position, Quaternion.identity);
        boulder.GetComponent<boulderScript>().SetTargetPosition(targetPosition);
    }

    // Use this for initialization
    void Start () {
        // The boulder holds still for 0.35 seconds after Start before it begins to move.
        m_startTime = Time.time + 0.35f;
        m_arcHeight = 10.0f;
        m_speed = 15.0f;
        m_boulderEndDelay = 0.5f;
        // Example: spawning at (0,0,0) with target (8,4,0) gives the midpoint (4,2,0), and lifting
        // it by m_arcHeight 10 gives the apex (4,12,0).
        m_arcPosition = transform.position + (m_targetPosition - transform.position) * 0.5f;
        m_arcPosition += new Vector3(0, m_arcHeight, 0);
        m_arcReached = false;
        m_targetReached = false;
    }
	
	// Update is called once per frame
	void Update () {
        if(Time.time >= m_startTime)
        {
            if(!m_targetReached)
            {
                CalculateArc();
            }
            else if (Time.time >= m_boulderEndTime)
            {
                Destroy(gameObject);
            }
        }
	}

    void CalculateArc()
    {
        if(!m_arcReached)
        {
            transform.position = Vector3.MoveTowards(transform.position, m_arcPosition, m_speed * Time.deltaTime);
            // The 2-unit tolerance switches to the descent shortly before the apex is exactly
            // reached.
            if (Vector3.Distance(m_arcPosition, transform.position) <= 2.0f)
            {
                m_arcReached = true;
            }
        }
        else
        {
            // Impact is tested before this frame's move, so it fires on the frame after the
            // boulder comes within 0.1 units of the target.
            if (Vector3.Distance(m_targetPosition, transform.position) <= 0.1f)
            {
                GetComponent<Animator>().Play("boulderExplodeAnim");
                m_targetReached = true;
                GetComponent<CircleCollider2D>().enabled = true;
                // After this, Update no longer moves the boulder and destroys it m_boulderEndDelay
                // (0.5 s) later.
                m_boulderEndTime = Time.time + m_boulderEndDelay;
            }
            // The descent runs at m_speed + 2, which is 17 units per second.
            transform.position = Vector3.MoveTowards(transform.position, m_targetPosition, (m_speed + 2.0f) * Time.deltaTime);
        }
    }

    public void SetTargetPosition(Vector3 targetPosition)
    {
        m_targetPosition = targetPosition;
    }

    /// <summary>
    /// Targets are recognised by GameObject name, which houseScript sets to "enemy" and levelScript
    /// sets to "house" when they create them.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.name == "enemy")
        {
            col.gameObject.GetComponent<enemyScript>().ChangeHealth(-40);
        }
        if (col.gameObject.name == "house")
        {
            // A kinematic rigidbody is no longer pushed by physics, so the boulder keeps its
            // course after hitting a house.
            GetComponent<Rigidbody2D>().isKinematic = true;
            col.gameObject.GetComponent<houseScript>().ChangeHealth(-10);
        }
    }	

    private Vector3 m_targetPosition;
    private Vector3 m_arcPosition;

    private float m_startTime;
    private float m_arcHeight;
    private float m_speed;
    private float m_boulderEndTime;
    private float m_boulderEndDelay;

    private bool m_arcReached;
    private bool m_targetReached;

    [SerializeField] private float m_sin;
}
