/*
 * Persists across scene loads and builds each level from a text file. Awake makes it persistent
 * and loads the "Level" scene. Whenever build index 1 finishes loading, StartNewLevel reads
 * "Levels/Level" + m_level from Resources, places walls, floors, houses and the player on a 4-unit
 * grid, and creates the HUD. The parsed lines are kept so that GetWall and GetLevelPosition can
 * map coordinates back to file characters, with the file's first line at the top. LevelLoad,
 * called by the HUD, adds the step to m_level and reloads the scene, and when no file exists for
 * that index the "GameOver" scene is loaded.
 */
using UnityEngine;

public class levelScript : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        // Keeping this object alive across loads preserves m_level between levels.
        DontDestroyOnLoad(this);
        m_level = 0;
        Application.LoadLevel("Level");
    }

    public void OnLevelWasLoaded(int level)
    {
        
        // Only the scene at build index 1 builds a level, and other loaded scenes are left alone.
        if(level == 1)
        {
            StartNewLevel();
        }
    }

    public void StartNewLevel()
    {
        GameObject wallPrefab = (GameObject)Resources.Load("Prefabs/wall");
        GameObject playerPrefab = (GameObject)Resources.Load("Prefabs/player");
        GameObject housePrefab = (GameObject)Resources.Load("Prefabs/house");
        GameObject floorPrefab = (GameObject)Resources.Load("Prefabs/floor");
        GameObject walls = GameObject.Find("walls");
        GameObject houses = GameObject.Find("houses");
        GameObject floors = GameObject.Find("floors");

        // Example: m_level 2 loads "Levels/Level2". Level0 is treated as the tutorial.
        TextAsset textAsset = (TextAsset)Resources.Load("Levels/Level" + m_level);
        if(!textAsset)
        {
            Application.LoadLevel("GameOver");
        }
        else
        {
            string s = textAsset.text;


            // "\n"[0] is the newline character. A carriage return left at a line's end matches no
            // case below and creates nothing.
            string[] lines = s.Split("\n"[0]);
            for (int i = 0; i < lines.Length; i++)
            {
                for (int j = 0; j < lines[i].Length; j++)
                {
                    // Characters other than W, P, H and '.' create nothing, not even floor.
                    switch (lines[i][j])
                    {
                        case 'W':
                            {
                                GameObject go = (GameObject)Instantiate(wallPrefab, new Vector3(j * 4, (lines.Length - i-1) * 4, 1), Quaternion.identity);
                                go.name = "wall";
                                go.transform.parent = walls.transform;
                                break;
                            }
                        case 'P':
                            {
                                GameObject go = (GameObject)Instantiate(floorPrefab, new Vector3(j * 4, (lines.Length - i - 1) * 4, 1), Quaternion.identity);
                                go.name = "floor";
                                go.transform.parent = floors.transform;
                                // The player gets a floor tile under it but is not parented to a
                                // container.
                                GameObject go2 = (GameObject)Instantiate(playerPrefab, new Vector3(j * 4, (lines.Length - i - 1) * 4,1), Quaternion.identity);
                                go2.name = "player";
                                break;
                            }
                        case 'H':
                            {
                                GameObject floor = (GameObject)Instantiate(floorPrefab, new Vector3(j * 4, (lines.Length - i - 1) * 4, 1), Quaternion.identity);
                                floor.name = "floor";
                                floor.transform.parent = floors.transform;
                                GameObject go = (GameObject)Instantiate(housePrefab, new Vector3(j * 4, (lines.Length - i - 1) * 4, 1), Quaternion.identity);
                                go.name = "house";
                                go.transform.parent = houses.transform;
                                break;
                            }
                        case '.':
                            {
                                GameObject floor = (GameObject)Instantiate(floorPrefab, new Vector3(j * 4, (lines.Length - i - 1) * 4, 1), Quaternion.identity);
                                floor.name = "floor";
                                floor.transform.parent = floors.transform;
                                break;
                            }
                    }
                }
            }
            // The lines are stored only after a successful build, and GetWall and GetLevelPosition
            // read them.
            m_lines = lines;

            GameObject hudPrefab = (GameObject)Resources.Load("Prefabs/hud");
            GameObject hud = GameObject.Instantiate<GameObject>(hudPrefab);
            hud.name = "hud";
            // The HUD starts its timer only outside Level0.
            hud.GetComponent<hudScript>().ActivateTutorial(m_level == 0);
        }
    }

    /// <summary>
    /// Removes the hud and player objects and empties the four containers, keeping the containers
    /// themselves.
    /// </summary>
    void DestroyLevel()
    {
        GameObject walls = GameObject.Find("walls");
        GameObject floors = GameObject.Find("floors");
        GameObject houses = GameObject.Find("houses");
        GameObject enemies = GameObject.Find("enemies");
        GameObject hud = GameObject.Find("hud");
        GameObject player = GameObject.Find("player");

        Destroy(hud);
        Destroy(player);

        DestroyObject(walls);
        DestroyObject(floors);
        DestroyObject(houses);
        DestroyObject(enemies);
    }

    void DestroyObject(GameObject obj)
    {
        // GetComponentInChildren<Transform> returns obj's own transform, and enumerating a
        // Transform visits its direct children, so each direct child is destroyed.
        foreach( Transform c in obj.transform.GetComponentInChildren<Transform>())
        {
            Destroy(c.gameObject);
        }
    }

    public bool GetWall(float worldX, float worldY)
    {
        // World coordinates become cells by truncation. Example: (10, 7) becomes cell (2, 1).
        int blockX = (int)(worldX / 4);
        int blockY = (int)(worldY / 4);

        return GetWall(blockX, blockY);
    }
    /// <summary>
    /// blockY is flipped back into a row index, so with 5 lines blockY 0 reads the last line.
    /// Houses count as blocked as well as walls. The cell must lie inside the file's rows and
    /// columns.
    /// </summary>
    public bool GetWall(int blockX, int blockY)
    {
        if (m_lines[(m_lines.Length - 1) - blockY][blockX] == 'W' || m_lines[(m_lines.Length - 1) - blockY][blockX] == 'H')
        {
            //wall or house
            return true;
        }
        else
        {
            //path
            return false;
        }
    }

    /// <summary>
    /// Example: with 10 lines, yPos 13 gives cell 3 and row 10 - 1 - 3 = 6.
    /// </summary>
    public int GetLevelPosition(float yPos)
    {
        int ypos = (int)(yPos / 4);
        int gridPos = (m_lines.Length - 1) - ypos;

        return gridPos;
    }

    public void LevelLoad(int levelIncrement)
    {
        // The scene reload then triggers OnLevelWasLoaded, which builds the file for the new
        // m_level.
        m_level += levelIncrement;
        Application.LoadLevel("Level");
    }
    
    [SerializeField]private char[,] m_levelGrid;
    private string[] m_lines;
    private int m_level;
}
