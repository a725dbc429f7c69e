/*
 * Eases the object toward a target each frame, covering a fifth of the remaining distance in x and
 * y per Update and snapping once within 0.001. StartMove, StartTransMove and SetPos set the
 * target, which is clamped into limitRect when hasLimit is true.
 */
using UnityEngine;

public class MoveSmooth : MonoBehaviour 
{
	private const float minDistance = 0.001f;
	public bool hasLimit = false;
	public Rect limitRect;

	private Vector3 m_targetPos;
	private Transform m_transform;
	
	void Awake () 
	{
		m_transform = transform;
		m_targetPos = m_transform.position;
	}
	
	void Start () 
	{
	}
	
	void Update () 
	{
		if(m_transform.position != m_targetPos)		GoMove();
	}

	public void StartMove(Vector3 targetPos)
	{
		m_targetPos = targetPos;
		fix2DTargetByLimit();
	}
	public Vector3 StartTransMove(Vector3 trans)
	{
		m_targetPos += trans;
		fix2DTargetByLimit();
		return m_targetPos;
	}

	public void SetPos(Vector3 pos)
	{
		m_transform.position = pos;
		m_targetPos = pos;
		// Only the target is clamped, so with hasLimit an out-of-range pos is placed first and
		// then eases into the rect.
		fix2DTargetByLimit();
	}

	private void GoMove()
	{
		float distance = Vector2.Distance(m_targetPos, m_transform.position);
		if( distance>minDistance)
		{
			// With a 1 unit gap the object moves 0.2, then 0.16, so the gap shrinks by a fifth
			// each frame.
			m_transform.Translate( (m_targetPos-m_transform.position).normalized*distance*0.2f );
		}
		else 
		{
			m_transform.position = m_targetPos;
		}
	}



	private void fix2DTargetByLimit()
	{
		if(hasLimit==false)		return;
		float x;
		if(m_targetPos.x < limitRect.xMin)		x = limitRect.xMin;
		else if(m_targetPos.x > limitRect.xMax)		x = limitRect.xMax;
		else x = m_targetPos.x;

		float y;
		if(m_targetPos.y < limitRect.yMin)		y = limitRect.yMin;
		else if(m_targetPos.y > limitRect.yMax)		y = limitRect.yMax;
		else y = m_targetPos.y;

		m_targetPos = new Vector3(x,y,m_targetPos.z);
	}
}
