/*
 * Handles obstacle gameplay. Ball hits are forwarded to the obstacle group that owns the hit
 * object, and a hit sound plays for every hit. Each fixed step while active, every registered
 * rotating object is turned. Game events switch the rotation on at start, resume and slow, and off
 * at pause.
 */
using UnityEngine;
using System.Collections.Generic;
using DORLAVIA.Battle;

namespace DORLAVIA
{
public class ObstacleController : MonoBehaviour
	, IEventListener
	, IEventBehaviour
{
	private Dictionary<int, int> m_MapExploseRow;
	private Dictionary<int, int> m_MapExploseCol;

	private Dictionary<int, Vector2> m_ChangeDirection;

	private Dictionary<int, int> m_AddBall;
	private Dictionary<int, int> m_ExploseAround;
	private Dictionary<int, Vector3> m_ChangePosition;
	private bool m_IsActive;

	public void BehaviourStart(EventController eventController)
	{

	}



	/// <summary>
	/// Only hit objects registered in MapObstacleGroup get obstacle handling. The sound plays
	/// either way.
	/// </summary>
	public void OnBallHit(int hitObjID, int ballObjID)
	{
		if (Components.MapObstacleGroup.IsContain(hitObjID))
		{
			ObstacleGroupComponent groupObs = Components.MapObstacleGroup.Get(hitObjID);
			groupObs.OnObstacleHit(ballObjID, hitObjID);
		}
		Systems.Sound.PlayAudioBallHit(hitObjID);
	}



    public void BehaviourUpdate()
    {

    }

    public void BehaviourFixedUpdate(float deltaTime)
    {
        if (!m_IsActive)
            return;
        // Speed times deltaTime gives this step's rotation. Clockwise objects negate the axis to
        // turn the other way.
        int[] rotates = Components.MapRotate.GetArrayObjID();
        for (int i = 0; i < rotates.Length; i++)
        {
            RotateComponent rotateCom = Components.MapRotate.Get(rotates[i]);
            if (rotateCom.IsClockwise)
            {
                rotateCom.Transform.Rotate(-Vector3.forward * rotateCom.Speed * deltaTime);
            }
            else
            {
                rotateCom.Transform.Rotate(Vector3.forward * rotateCom.Speed * deltaTime);
            }
        }
    }

    public void OnEventRaise(GameEvent gameEvent, object sender, params object[] param)
	{
		switch (gameEvent)
		{
			case GameEvent.TEST_START_NEW:
				{
					m_IsActive = true;
				}
				break;
			
			case GameEvent.TEST_PAUSE:
				{
					m_IsActive = false;
				}
				break;
			case GameEvent.TEST_RESUME:
				{
					m_IsActive = true;
				}
				break;
			case GameEvent.TEST_SLOW:
				{
					m_IsActive = true;
				}
				break;
		}
	}
}
}
