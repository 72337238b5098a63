/*
 * A house that spawns an enemy at its child "spawner" point every 5 s. Each spawn is named "enemy"
 * and parented under "enemies", so boulderScript's name check and hudScript's child count find it.
 * The house uses the same targeting and health rules as enemyScript: it joins the player's target
 * list within 10 units, and its health clamps to 0–100 and scales its bar. At 0 it stops spawning,
 * shrinks away and gives the HUD 15 s.
 */
using UnityEngine;

public class houseScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        m_spawnDelay = 5f;
        // The first enemy appears 5 s after Start.
        m_spawnTime = Time.time + m_spawnDelay;
        m_player = GameObject.Find("player");
        m_healthBar = transform.Find("health").gameObject;
        m_enemy = (GameObject) Resources.Load("Prefabs/enemy");
        m_enemyParent = GameObject.Find("enemies");
        m_spawner = transform.Find("spawner").gameObject;
        m_health = 100;
        m_dead = false;
        m_hud = GameObject.Find("hud");
	}
	
	// Update is called once per frame
	void Update () {
        if (!m_dead)
        {
            if (Time.time >= m_spawnTime)
            {
                GameObject go = (GameObject)Instantiate(m_enemy, m_spawner.transform.position, Quaternion.identity);
                go.name = "enemy";
                go.transform.parent = m_enemyParent.transform;
                // The next spawn is timed from now, so a late frame pushes all later spawns back
                // instead of catching up.
                m_spawnTime = Time.time + m_spawnDelay;
            }
            CheckForBeingTargeted();
        }
        else
        {
            Die();
        }
	}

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

    public void SetHealth(int health)
    {
        m_health = health; ClampHealth(); ScaleHealthBar();
    }

    public void ChangeHealth(int health)
    {
        // Negative values are damage. With boulderScript's -10 per hit, a full-health house falls
        // after ten hits.
        m_health += health; ClampHealth(); ScaleHealthBar();
    }

    private void ClampHealth()
    {
        if (m_health > 100) m_health = 100;
        else if (m_health <= 0) 
        { 
            m_health = 0;
            m_dead = true;
            // After this, Update stops spawning and only calls Die.
            m_player.GetComponent<playerScript>().RemoveEnemyFromTargetList(gameObject);
        }
    }

    void ScaleHealthBar()
    {
        m_healthBar.transform.localScale = new Vector3(m_health * 0.01f, m_healthBar.transform.localScale.y, m_healthBar.transform.localScale.z);
    }

    private void Die()
    {
        // Each axis shrinks by 50 per second until x goes below zero.
        transform.localScale -= new Vector3(1, 1, 1) * 50.0f * Time.deltaTime;
        if (transform.localScale.x < 0.0f)
        {
            m_hud.GetComponent<hudScript>().ChangeTime(15.0f);
            Destroy(gameObject);
        }
    }

   
    private float m_spawnDelay;
    private float m_spawnTime;
    private GameObject m_player;
    private GameObject m_healthBar;
    private GameObject m_enemy;
    private GameObject m_enemyParent;
    private GameObject m_spawner;

    private int m_health;

    private bool m_dead;

    private GameObject m_hud;
}
