/*
 * The calls every game mode must answer: set up, start, end, exit and teardown, plus scoring and
 * ground-touch events. The replies to a rewarded video do nothing unless a mode overrides them.
 */
using UnityEngine;

namespace HyperCasual.Gameplay
{
	public abstract class GameMode : MonoBehaviour
	{
		public abstract void InitMode();
		public abstract void GameStart();
		public abstract void GameOver();
		public abstract void GameExit();
		public abstract void DestroyMode();
		public abstract void OnScoring(Ball ball, Hoop hoop, bool swish);
		public abstract void OnTouchGround(Ball ball);

		// Challenges offer no continue.
		public virtual void OnAcceptRewardedVideo()
		{
		}

		public virtual void OnDeclineRewardedVideo()
		{
		}
	}
}
