/*
 * Shakes the object sideways for 30 frames after Play. Each frame it steps 0.1 units and reverses
 * once it drifts more than 0.1 from the position captured in Awake.
 */
using UnityEngine;

public class MoveShake : MonoBehaviour 
{
	private int shakeTimes;	// 震動次數
	
	private Transform m_transform;
	private Vector3 basePosition;
	private Vector3 add;

	void Awake()
	{
		m_transform = transform;
		shakeTimes = 0;
		basePosition = m_transform.position;
	}
	
	void Update()
	{
		if(shakeTimes>0)		GoMove();
	}


	public void Play()
	{
		this.shakeTimes = 30;
		add = new Vector3(0.1f,0,0);
	}

	private void GoMove()
	{
		if(shakeTimes>0)
		{
			if( (m_transform.position.x-basePosition.x) > 0.1f)		add = new Vector3(-0.1f, 0, 0);
			else if( (m_transform.position.x-basePosition.x) < -0.1f)		add = new Vector3(0.1f, 0, 0);

			m_transform.Translate( add );
			
			shakeTimes--;
			if(shakeTimes<=0)
			{
				// Snaps back to the Awake position, so any movement made since Awake is undone.
				m_transform.position = basePosition;
			}
		}
	}

	
}
