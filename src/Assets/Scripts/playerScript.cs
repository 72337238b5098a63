using UnityEngine;
using System.Collections;

public class playerScript : MonoBehaviour {
	private Vector3 m_direction;
	private float m_leftVel;
	private float m_rightVel;
	private float m_upVel;
	private float m_downVel;
	private float m_maxSpeed;
	private float m_acceleration;
	private float m_drag;
	private float m_attackTime;
	private float m_attackDelay;
	private float m_attackReadyTime;
	private float m_attackReadyDelay;
	private GameObject m_playerSprite;

	[SerializeField]
	private bool m_animate;
	[SerializeField]
	private string m_currentAnimState;

	private GameObject m_currentTarget;
	private GameObject m_targetReticule;
	private GameObject m_targetReticuleSprite;
	private GameObject m_level;
	private ArrayList m_targetList;

	[SerializeField]
	private bool m_attack;

	// Use this for initialization
	void Start () {
		m_acceleration = 60.0f;
		m_drag = 40.0f;
		m_leftVel = 0.0f;
		m_rightVel = 0.0f;
		m_upVel = 0.0f;
		m_downVel = 0.0f;
		m_maxSpeed = 10.0f;
		m_attackTime = 0.0f;
		m_attackDelay = 0.7f;
		m_attackReadyTime = 0.0f;
		m_attackReadyDelay = 0.3f;
		m_animate = false;
		m_currentAnimState = "playerDownAnim";
		m_currentTarget = null;
		m_targetReticule = GameObject.Find ("target");
		m_targetReticuleSprite = m_targetReticule.transform.Find("target").gameObject;
		m_level = GameObject.Find ("Level");
		m_targetList = new ArrayList ();
		m_direction = new Vector3 (0.0f, 0.0f);
		m_attack = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Attack runs first so its velocity reset and m_attack flag take effect before Move in the
		// same frame.
		Attack ();
		Move ();
		MoveCamera ();
		Target ();
		Animate ();
	}

	void Move(){
		Accelerate ();
		Deaccelerate ();
		// Accelerate runs before the drag, so a held key nets 60 − 40 = 20 units/s² of gain. At 60
		// fps that is +1.0 then −0.667 per frame.
		Vector3 change = new Vector3 ((m_rightVel - m_leftVel) * Time.deltaTime, (m_upVel - m_downVel) * Time.deltaTime, 0.0f);
		transform.position += change;
		//Keep facing the last way moved when standing still
		if (change.magnitude > 0.0f) {
			m_direction = change.normalized;
		}
	}

	void Accelerate ()
	{
		// While attacking, key input is ignored and only drag acts on the zeroed velocities.
		if (!m_attack) 
		{
			// Animation is cleared first and set again only if some movement key is held this
			// frame.
			m_animate = false;
			m_upVel = AccelerateVel(KeyCode.W, KeyCode.UpArrow, m_upVel, "playerUpAnim");
			m_downVel = AccelerateVel(KeyCode.S, KeyCode.DownArrow, m_downVel, "playerDownAnim");
			m_leftVel = AccelerateVel(KeyCode.A, KeyCode.LeftArrow, m_leftVel, "playerLeftAnim");
			m_rightVel = AccelerateVel(KeyCode.D, KeyCode.RightArrow, m_rightVel, "playerRightAnim");
		}
	}

	float AccelerateVel(KeyCode key1, KeyCode key2, float vel, string animState)
	{
		if(Input.GetKey(key1) || Input.GetKey(key2)){
			// The cap is checked before adding, so speed can overshoot to 10 + 60·dt for a frame
			// before drag pulls it back.
			if(vel < m_maxSpeed){
				vel += m_acceleration * Time.deltaTime;
			}
			if(!m_attack)
			{
				m_animate = true;
				m_currentAnimState = animState;
			}
		}
		return vel;
	}

	void Deaccelerate(){
		m_upVel = DragVel (m_upVel);
		m_downVel = DragVel (m_downVel);
		m_leftVel = DragVel (m_leftVel);
		m_rightVel = DragVel (m_rightVel);

		if (m_upVel == 0.0f && m_downVel == 0.0f && m_leftVel == 0.0f && m_rightVel == 0.0f && !m_attack) 
		{
			m_animate = false;
		}

	}

	float DragVel(float vel){
		// Each direction keeps a non-negative magnitude, and opposing keys cancel by subtraction
		// in Move. Anything at or below zero comes back as 0.
		if(vel > 0){
			vel -= m_drag * Time.deltaTime;
			return (vel > 0) ? vel : 0.0f;
		}
		return 0.0f;

	}


	void Animate(){
		if (m_animate) 
		{
			GetComponent<Animator>().Play (m_currentAnimState);
		} else 
		{
			GetComponent<Animator>().Play("");
		}
	}

	void MoveCamera(){
		Vector3 newCamOrigin = this.transform.position;
		Vector3 newCamPosition = new Vector3 (newCamOrigin.x, this.transform.position.y, Camera.main.transform.position.z);
		// The lerp factor 10·dt moves the camera about a sixth of the remaining gap per frame at
		// 60 fps. z is kept.
		Camera.main.transform.position = Vector3.Lerp (Camera.main.transform.position, newCamPosition, m_maxSpeed * Time.deltaTime);
	}

	void Target(){
		if (Input.GetKeyDown (KeyCode.E)) {
			// Re-sorting on every press makes E step to the next farther enemy by current
			// distance. Past the farthest it wraps to the nearest.
			SortTargets();
			//If the current target exists
			if(m_targetList.Contains(m_currentTarget)){
				//Get the index of it
				int curIndex = m_targetList.IndexOf(m_currentTarget);
				//If there is another, set the seleciton to it
				if((curIndex +1) < m_targetList.Count){
					GameObject select = (GameObject)(m_targetList[curIndex + 1]);
					m_currentTarget = select;

				}
				else{ //Otherwise, set it to the first of the list
					
					GameObject select = (GameObject)(m_targetList[0]);
					
					m_currentTarget = select;
				}
			}
			//Otherwise
			else{
				// A missing or removed current target makes E start at the nearest enemy.
				if(m_targetList.Count > 0){
					//If there is at least one object in the list, select it
					GameObject select = (GameObject)(m_targetList[0]);

					m_currentTarget = select;
				
				}
				else{ //If not, null the target selection
					m_currentTarget = null;
				}
			}

		}
		//Going backwards
		else if (Input.GetKeyDown (KeyCode.Q)) {
			// Q walks toward nearer enemies, wrapping from the nearest to the farthest.
			SortTargets();
			//If the current target exists
			if(m_targetList.Contains(m_currentTarget)){
				//Get the index of it
				int curIndex = m_targetList.IndexOf(m_currentTarget);
				//If the current Index -1 is at least the zero index 
				if((curIndex) -1 >= 0){
					GameObject select = (GameObject)(m_targetList[curIndex - 1]);
					m_currentTarget = select;
					
				}
				else{ //Otherwise, set it to the last of the list
					
					GameObject select = (GameObject)(m_targetList[m_targetList.Count -1]);
					
					m_currentTarget = select;
				}
			}
			//Otherwise
			else{
				// A missing current target makes Q start at the farthest enemy.
				if(m_targetList.Count > 0){
					//If there is at least one object in the list, select it
					GameObject select = (GameObject)(m_targetList[m_targetList.Count -1]);
					
					m_currentTarget = select;
					
				}
				else{ //If not, null the target selection
					m_currentTarget = null;
				}
			}
		}


		// A destroyed Unity object tests false here, so the reticule hides.
		if (m_currentTarget) {
			if(!m_targetReticuleSprite.GetComponent<SpriteRenderer>().enabled){
				m_targetReticuleSprite.GetComponent<SpriteRenderer>().enabled = true;
			}
			m_targetReticule.transform.position = m_currentTarget.transform.position;
		} else {
			if(m_targetReticuleSprite.GetComponent<SpriteRenderer>().enabled){
				m_targetReticuleSprite.GetComponent<SpriteRenderer>().enabled = false;
			}
		}

	}

	public void AddEnemyToTargetList(GameObject enemy){
		// Duplicates are refused so Remove and IndexOf see each enemy once.
		if (!m_targetList.Contains (enemy)) {
			m_targetList.Add(enemy);
		}
	}

	public void RemoveEnemyFromTargetList(GameObject enemy){
		if(m_targetList.Contains (enemy)){
			m_targetList.Remove (enemy);
			if(enemy == m_currentTarget){
				m_currentTarget = null;
			}
		}
	}

	void SortTargets(){
		ArrayList targetList = m_targetList;
		//Clears the targetList
		m_targetList = new ArrayList ();
		// This is a selection sort, nearest first. The strict < keeps the earlier entry on ties,
		// and it takes O(n²) distance checks.
		while (targetList.Count > 0) {
			//grab the first enemy
			int index = 0;
			GameObject selEnemy = (GameObject)(targetList[0]);
			GameObject curEnemy = selEnemy;
			float leastDistance = Vector3.Distance(curEnemy.transform.position, this.transform.position);
			//Check through the list of enemies in the non sorted list
			while(++index < targetList.Count){
				curEnemy = (GameObject) targetList[index];
				float curDistance = Vector3.Distance(curEnemy.transform.position, this.transform.position);
				if(curDistance < leastDistance){
					leastDistance = curDistance;
					selEnemy = curEnemy;
				}
			}
			//At the end, remove it from the non-sorted list and add it to the sorted list
			targetList.Remove(selEnemy);
			m_targetList.Add(selEnemy);
		}

	}

	void Attack ()
	{
		if (Input.GetKeyDown (KeyCode.Space) && Time.time >= m_attackReadyTime) {
			m_attack = true;
			Vector3 target;
			m_animate = true;
			m_currentAnimState = "playerAttackAnim";
			//If there is a targeted enemy
			if(m_currentTarget){
				target = m_currentTarget.transform.position;
			}else{
				// With no target, aim 6 units along the last movement direction. Before any
				// movement m_direction is zero, so this is the player's own position.
				target = (this.transform.position + (m_direction * 6.0f));
			}
			
			boulderScript.CreateBoulder(this.transform.position, target);
			
			m_leftVel = 0.0f;
			m_rightVel = 0.0f;
			m_upVel = 0.0f;
			m_downVel = 0.0f;

			// Both times use m_attackDelay, so the attack state and the cooldown before the next
			// attack each last 0.7 s.
			m_attackTime = (Time.time + m_attackDelay);
			m_attackReadyTime = (Time.time + m_attackDelay);
			
		}

		if(m_attack && Time.time >= m_attackTime){
			m_attack = false;

		}


	}
}
