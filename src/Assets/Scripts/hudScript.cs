/*
 * Tracks the end of a level and shows progress on the Canvas. Each frame it counts the children of
 * "houses" and "enemies", counts down a 60 s timer and prints all three values. When the time runs
 * out, or both counts reach zero, LevelOver sets the end message and whether to advance. After a 5
 * s pause GameOver asks levelScript to reload with that step. Destroyed enemies and houses add
 * time through ChangeTime, and in tutorial mode, set by levelScript through ActivateTutorial, the
 * timer is frozen and shown as 0.00.
 */
using UnityEngine;
using UnityEngine.UI;

public class hudScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        m_level = GameObject.Find("Level");
        m_houses = GameObject.Find("houses");
        m_enemies = GameObject.Find("enemies");
        GameObject canvas = GameObject.Find("Canvas");
        m_housesLeftText = canvas.transform.Find("housesLeft").gameObject;
        m_enemiesLeftText = canvas.transform.Find("enemiesLeft").gameObject;
        m_timeLeftText = canvas.transform.Find("timeLeft").gameObject;
        m_levelEndText = canvas.transform.Find("levelEndText").gameObject;
        m_timeLeft = 60f;
        m_gameOverDelay = 5.0f;
        m_gameOver = false;
        m_levelIncrement = 0;
        UpdateHUD();
	}

    void UpdateHUD()
    {
        // The counts are the direct children of the containers, so an object stays counted until
        // Unity actually removes it.
        m_numberOfHouses = m_houses.transform.childCount;
        m_numberOfEnemies = m_enemies.transform.childCount;
        m_housesLeftText.GetComponent<Text>().text = m_numberOfHouses.ToString();
        m_enemiesLeftText.GetComponent<Text>().text = m_numberOfEnemies.ToString();
        if (!m_isTutorial)
        {
            m_timeLeftText.GetComponent<Text>().text = m_timeLeft.ToString("F2");
        }
        else
        {
            m_timeLeftText.GetComponent<Text>().text = 0.0f.ToString("F2");
        }
    }
	
	// Update is called once per frame
	void Update () {
        if(!m_gameOver)
        {
            if(!m_isTutorial)
            {
                // In the tutorial m_timeLeft never drops below 60, so only clearing every house
                // and enemy ends the level.
                m_timeLeft -= Time.deltaTime;
            }
            UpdateHUD();
            if(m_timeLeft <= 0.0f || (m_numberOfHouses <= 0 && m_numberOfEnemies <= 0)) 
            {
                // Example: if the level ends at Time.time 42, the reload is requested at 47.
                // Setting m_gameOver keeps this branch from running again.
                m_gameOverTime = Time.time + m_gameOverDelay;
                m_gameOver = true;
                LevelOver();
            }
        }
        else
        {
            GameOver();
        }
	}

    void LevelOver()
    {
        string s = string.Empty;
        // Time is checked first, so if both conditions hold in the same frame the level is not
        // advanced.
        if(m_timeLeft <= 0.0f)
        {
            m_levelIncrement = 0;
            s = "Game Over!\nYou ran out of time.";
        }
        else if (m_numberOfHouses <= 0 && m_numberOfEnemies <= 0)
        {
            m_levelIncrement = 1;
            s = "Level Complete!";
        }
        m_levelEndText.GetComponent<Text>().text = s;
    }

    /// <summary>
    /// Once the delay has passed, this requests the reload on every frame until the scene changes.
    /// </summary>
    void GameOver()
    {
        if (Time.time >= m_gameOverTime)
        {
            m_levelEndText.GetComponent<Text>().text = string.Empty;
            m_level.GetComponent<levelScript>().LevelLoad(m_levelIncrement);
        }
    }

    /// <summary>
    /// Positive values add time: enemies give 5 and houses give 15 when they finish dying.
    /// </summary>
    public void ChangeTime(float time)
    {
        m_timeLeft += time;
    }

    public void ActivateTutorial(bool isTutorial)
    {
        GameObject tutorialText = GameObject.Find("Canvas").transform.Find("TutorialText").gameObject;
       
        if(isTutorial)
        {
            tutorialText.GetComponent<Text>().enabled = true;
        }
        else
        {
            tutorialText.GetComponent<Text>().enabled = false;
        }
        
        m_isTutorial = isTutorial;
    }

    [SerializeField] private int m_numberOfHouses;
    [SerializeField] private int m_numberOfEnemies;
    [SerializeField] private float m_timeLeft;
    private float m_gameOverTime;
    private float m_gameOverDelay;

    private bool m_gameOver;

    private GameObject m_houses;
    private GameObject m_enemies;
    private GameObject m_housesLeftText;
    private GameObject m_enemiesLeftText;
    private GameObject m_timeLeftText;
    private GameObject m_levelEndText;
    private GameObject m_level;

    [SerializeField] private bool m_isTutorial;
    /// <summary>
    /// 0 repeats the current level and 1 advances to the next.
    /// </summary>
    private int m_levelIncrement;
}
