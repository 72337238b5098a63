/*
 * Drives a wandering enemy that steps between neighbouring open cells of a 4-unit grid. It asks
 * levelScript.GetWall which cells are blocked and waits a random 1–5 s between steps. Each frame
 * it takes its facing from how far it moved since the last frame, picks a walk animation from
 * that, and adds or removes itself in the player's target list by distance. ChangeHealth and
 * SetHealth clamp health to 0–100 and resize a child health bar. At 0 the enemy is marked dead,
 * after which Update only runs Die, which shrinks it away and then gives the HUD 5 more seconds.
 */
using UnityEngine;

public class enemyScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
        // The first step also waits a random 1–5 s, so enemies spawned together spread out.
        m_moveDelay = RandomGen(1f, 5f);
        m_moveTime = Time.time + m_moveDelay;
        m_speed = 6.0f;
        m_level = GameObject.Find("Level");
        m_moveTo = transform.position;
        int worldGridX;
        int worldGridY;
        // Casting truncates, and only y gets +1. Example: position (9.5, 6.2) gives x cell 2 and y
        // cell 1 + 1 = 2, so the starting square is (8, 8, 1).
        worldGridX = (int)(transform.position.x/4);
        worldGridY = (int)(transform.position.y/4) + 1;
        m_currentGridSquare = new Vector3(worldGridX * 4, worldGridY * 4, 1);
        m_player = GameObject.Find("player");

        m_hud = GameObject.Find("hud");
        m_healthBar = transform.Find("health").gameObject;
        m_health = 100;

        // Starting from the origin means the first frame's direction points from (0,0,0) toward
        // the spawn point.
        m_lastPosition = new Vector3(0, 0, 0);
        m_direction = new Vector3(0, 0, 0);
	}
	
	// Update is called once per frame
	void Update () {
        if(!m_dead)
        {
            // While the enemy stands still the displacement is zero, normalized stays zero, and
            // Animate chooses DIRECTION_NONE.
            m_direction = (transform.position - m_lastPosition).normalized;
            m_lastPosition = transform.position;
            if (Time.time >= m_moveTime)
            {
                // The new target is picked before Move, so the enemy heads for it in the same
                // frame.
                DetermineNextMove();
            }
            Move();
            CheckForBeingTargeted();
            Animate();
        }
        else
        {
            Die();
        }
	}

    void DetermineNextMove()
    {

        int blockX = 0;
        int blockY = 0;
        // Each attempt starts again from the current cell and steps one cell in a random
        // direction. The loop only ends when GetWall reports a free cell, so at least one open
        // neighbour is needed.
        do { 
            blockX = (int)(m_currentGridSquare.x / 4);
            blockY = (int)(m_currentGridSquare.y / 4);
            // The int overload of Random.Range excludes its maximum, so i is 0 to 3.
            int i = RandomGen(0, 4);

            //0 = up, 1 = down, 2 = left, 3 = right
            switch (i)
            {
                case 0:
                    blockY += 1;
                    break;
                case 1:
                    blockY -= 1;
                    break;
                case 2:
                    blockX -= 1;
                    break;
                case 3:
                    blockX += 1;
                    break;
            }
        } while (m_level.GetComponent<levelScript>().GetWall(blockX, blockY));

        m_currentGridSquare = new Vector3(blockX* 4, blockY * 4, 1);
        // The goal is jittered up to 0.8 units around the cell centre. m_moveTo is a Vector2, so
        // the z of 1 is dropped and Move heads toward z 0.
        m_moveTo = m_currentGridSquare + new Vector3(RandomGen(-0.8f, 0.8f), RandomGen(-0.8f, 0.8f), 0);
        m_moveDelay = RandomGen(1f, 5f);
        m_moveTime = Time.time + m_moveDelay;

    }
    void Move()
    {
        transform.position = Vector3.MoveTowards(transform.position, m_moveTo, m_speed * Time.deltaTime);
    }

    void Animate()
    {
        // Animate snaps m_direction to the nearest of five reference vectors. smallestDist starts
        // at 100, above any possible distance here, which is at most 2.
        Vector3[] directions = new Vector3[(int)Direction.SIZE_OF_DIRECTION];
        Vector3 finalDirection = new Vector3(0, 0, 0);
        float smallestDist = 100.0f;

        directions[(int)Direction.DIRECTION_NONE] = new Vector3(0, 0, 0);
        directions[(int)Direction.DIRECTION_UP] = new Vector3(0, 1, 0);
        directions[(int)Direction.DIRECTION_DOWN] = new Vector3(0, -1, 0);
        directions[(int)Direction.DIRECTION_LEFT] = new Vector3(-1, 0, 0);
        directions[(int)Direction.DIRECTION_RIGHT] = new Vector3(1, 0, 0);

        for(int i = 0; i < (int)Direction.SIZE_OF_DIRECTION; ++i)
        {
            float dist = Vector3.Distance(m_direction, directions[i]);
            // Example: direction (0.6,0.8) lies 0.63 from up, 0.89 from right and 1 from none, so
            // up is chosen. On an exact tie, strict < keeps the earlier entry, so up beats right.
            if (dist < smallestDist)
            {
                smallestDist = dist;
                m_currentDirection = (Direction)i;
            }
        }

        string s = System.String.Empty;
        switch (m_currentDirection)
        {
            case Direction.DIRECTION_NONE:
                s = System.String.Empty;
                break;
            case Direction.DIRECTION_UP:
                s = "enemyUpAnim";
                break;
            case Direction.DIRECTION_DOWN:
                s = "enemyDownAnim";
                break;
            case Direction.DIRECTION_LEFT:
                s = "enemyLeftAnim";
                break;
            case Direction.DIRECTION_RIGHT:
                s = "enemyRightAnim";
                break;
        }
        GetComponent<Animator>().Play(s);
    }

    /// <summary>
    /// This runs every frame, so the player is told to add or remove this enemy each frame, using a
    /// 10-unit range.
    /// </summary>
    void CheckForBeingTargeted()
    {
        if (m_player)
        {
            if (Vector3.Distance(m_player.transform.position, transform.position) < 10.0f)
            {
                m_player.GetComponent<playerScript>().AddEnemyToTargetList(gameObject);
            }
            else
            {
                m_player.GetComponent<playerScript>().RemoveEnemyFromTargetList(gameObject);
            }
        }
    }

    /// <summary>
    /// The float overload of Random.Range includes both ends, while the int overload below excludes
    /// max.
    /// </summary>
    private float RandomGen(float min, float max)
    {
        return Random.Range(min, max);
    }
    private int RandomGen(int min, int max)
    {
        return Random.Range(min, max);
    }

    public void SetHealth(int health)
    {
        m_health = health; ClampHealth(); ScaleHealthBar();
    }

    public void ChangeHealth(int health)
    {
        m_health += health; ClampHealth(); ScaleHealthBar();
    }

    /// <summary>
    /// The dead branch also runs again for any damage taken after death, repeating the list removal
    /// and the animation.
    /// </summary>
    private void ClampHealth()
    {
        if (m_health > 100) m_health = 100;
        else if (m_health <= 0) 
        {
            m_health = 0;
            m_dead = true;
            m_player.GetComponent<playerScript>().RemoveEnemyFromTargetList(gameObject);
            GetComponent<Animator>().Play("enemyDownAnim");
        };
    }

    void ScaleHealthBar()
    {
        // Health maps linearly to the bar's x scale: 100 gives 1 and 40 gives 0.4.
        m_healthBar.transform.localScale = new Vector3(m_health * 0.01f, m_healthBar.transform.localScale.y, m_healthBar.transform.localScale.z);
    }

    private void Die()
    {
        GetComponent<Animator>().Play(System.String.Empty);
        // Each axis shrinks by 50 per second. Once x goes below zero the HUD gets 5 seconds and
        // the object is destroyed.
        transform.localScale -= new Vector3(1, 1, 1) * 50.0f * Time.deltaTime;
        if(transform.localScale.x < 0.0f)
        {            
            m_hud.GetComponent<hudScript>().ChangeTime(5.0f);
            Destroy(gameObject);
        }
    }

    private float m_moveDelay;
    private float m_moveTime;
    private float m_speed;
    private Vector3 m_direction;
    private Vector3 m_lastPosition;

    private Vector2 m_moveTo;
    private Vector3 m_currentGridSquare;

    private GameObject m_level;
    private GameObject m_player;
    private GameObject m_hud;

    /// <summary>
    /// SIZE_OF_DIRECTION is the count used to size the arrays, not a direction.
    /// </summary>
    enum Direction
    {
        DIRECTION_NONE,
        DIRECTION_UP,
        DIRECTION_DOWN,
        DIRECTION_LEFT,
        DIRECTION_RIGHT,
        SIZE_OF_DIRECTION,
    }

    [SerializeField]Direction m_currentDirection;

    private GameObject m_healthBar;
    private int m_health;

    private bool m_dead;
}
