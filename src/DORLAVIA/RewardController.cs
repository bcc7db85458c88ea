/*
 * Shows an end-of-game reward progress bar, credits the current reward to the user's data when the
 * bar fills, and resets reward progress. Play-click events record the game mode. An
 * UPDATE_REWARD_PROGRESS event then binds the UI set for that mode and outcome, registers the fill
 * callback, adds the mode's score to RewardData and animates the bar from the old score to the new
 * one. BehaviourStart must run before any progress event, because it creates the IncreaseProgress
 * that the other steps use. BehaviourFixedUpdate advances that animation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DORLAVIA
{
	public class RewardController : MonoBehaviour, IEventBehaviour, IEventListener
	{
		[System.Serializable]
		public class RewardUI
		{
			public Image RewardImg;
			public Image RewardProgress;
			public Image RewardType;
			public Text RewardAmount;
		}

		[Header("Data")]
		[SerializeField] private UserData m_UserData;
		[SerializeField] private RewardData m_RewardData;
		[SerializeField] private GameProgressData m_GameProgress;

		[SerializeField] private Sprite m_FullImg;
		[SerializeField] private Sprite m_NonFullImg;

		[SerializeField] private Sprite m_RubySpr;
		[SerializeField] private Sprite m_LightningSkill;
		[SerializeField] private Sprite m_AddBallSkill;
		[SerializeField] private Sprite m_UndoSkill;

		[Header("Mode")]
		[SerializeField] private RewardUI m_ClassicReward;
		[SerializeField] private RewardUI m_OneHundredReward;
		
		[SerializeField] private RewardUI m_LevelClearReward;
		[SerializeField] private RewardUI m_LevelFailReward;

		/// <summary>
		/// Created in BehaviourStart and re-bound to a new progress image on each reward update.
		/// </summary>
		private IncreaseProgress m_RewardIncrease;

		/// <summary>
		/// These four fields point at whichever RewardUI set SetUIReward bound last, and
		/// ClaimRewardFull writes through m_RewardImg.
		/// </summary>
		private Image m_RewardImg;
		private Image m_RewardProgress;
		private Image m_RewardType;
		private Text m_RewardAmount;

		private EventController m_EventController;

		/// <summary>
		/// Set only by the play events, and FIRST_TIME_PLAY counts as Level mode.
		/// </summary>
		private Mode m_GameMode;

		public void OnEventRaise(GameEvent gameEvent, object sender, params object[] param)
		{
            switch (gameEvent)
            {
                case GameEvent.CLICK_PLAY_100:
                    m_GameMode = Mode.OneHundred;
                    break;
                case GameEvent.CLICK_PLAY_CLASSIC:
                    m_GameMode = Mode.Classic;
                    break;
                case GameEvent.CLICK_PLAY_LEVEL:
					m_GameMode = Mode.Level;
					break;
				case GameEvent.FIRST_TIME_PLAY:
					m_GameMode = Mode.Level;
					break;

				case GameEvent.UPDATE_REWARD_PROGRESS:

					// UPDATE_REWARD_PROGRESS expects three bools in this order: cleared, show gift box,
					// reshow.
					bool isClear = (bool)param[0];
					bool isShowGiftBox = (bool)param[1];
					bool isReshow = (bool)param[2];

					// The UI is bound first, so Init targets the new progress image before the
					// callbacks are set and the value is pushed.
					SetUIByMode(isClear, isShowGiftBox);
					SetCallback();
					UpdateRewardProgress(GetValueByMode(isClear, isReshow));

					break;
			}
		}

		public void BehaviourFixedUpdate(float deltaTime)
		{
			m_RewardIncrease.ProgressFixedUpdate();
		}

		public void BehaviourStart(EventController eventController)
		{
			m_EventController = eventController;
		
			m_RewardIncrease = new IncreaseProgress();
			m_RewardIncrease.SetMaxNumber(m_RewardData.MaxScore);
		}

		public void BehaviourUpdate()
		{
		}

		/// <summary>
		/// Runs as the fill callback once the animation reaches MaxScore. The reward is read before
		/// ResetProgress, so the reward that filled the bar is the one credited.
		/// </summary>
		private void ClaimRewardFull()
		{
			m_RewardImg.sprite = m_FullImg;

			Reward reward = m_RewardData.CurrentReward;

			switch (reward.type)
			{
				case RewardType.Ruby:
					m_UserData.Ruby += reward.Amount;
					break;

				case RewardType.AddBall:
					m_UserData.AddBallSkillCount += reward.Amount;
					break;

				case RewardType.Lightning:
					m_UserData.LightningSkillCount += reward.Amount;
					break;

				// Any reward type other than Ruby, AddBall or Lightning is credited as Undo.
				default:
					m_UserData.UndoSkillCount += reward.Amount;
					break;
			}

			m_RewardData.ResetProgress();

			// The ruby total is broadcast even when the reward was a skill.
			m_EventController.RaiseEvent(GameEvent.UPDATE_RUBY, this, m_UserData.Ruby);
		}

		private void UpdateRewardProgress(int value)
		{
			int oldValue = m_RewardData.CurrentScore;

			m_RewardData.UpdateRewardProgress(m_GameMode, value);

			int newValue = m_RewardData.CurrentScore;

			// The animation restarts from the score before this update, so only the gain is shown:
			// old 40 and new 70 animates from 40 to 70.
			m_RewardIncrease.ResetProgress(oldValue);

			m_RewardIncrease.IncreaseToNumber(newValue);

            // The effect event fires as soon as the data reaches the maximum, while the claim
            // waits for the animation callback.
            if (m_RewardData.CurrentScore >= m_RewardData.MaxScore)
            {
				Reward reward = m_RewardData.CurrentReward;

				m_EventController.RaiseEvent(GameEvent.SHOW_REWARD_EFFECT, this, reward.type, reward.Amount);
			}   
		}

		/// <summary>
		/// Only Level mode uses isClear. A mode that matches no case leaves the previous UI bound.
		/// </summary>
		private void SetUIByMode(bool isClear, bool isShowGiftBox)
		{
			switch (m_GameMode)
			{
				case Mode.Classic:
					SetUIReward(m_ClassicReward);
					break;
				case Mode.OneHundred:
					SetUIReward(m_OneHundredReward);
					break;

				case Mode.Level:

					if (isClear)
					{
						SetUIReward(m_LevelClearReward);
					}
					else
					{
						SetUIReward(m_LevelFailReward);
					}
					break;
			}
		}

		private void SetUIReward(RewardUI uiMode)
		{
			m_RewardImg = uiMode.RewardImg;
			m_RewardProgress = uiMode.RewardProgress;
			m_RewardType = uiMode.RewardType;
			m_RewardAmount = uiMode.RewardAmount;

			// The gift image goes back to the not-full sprite on every bind, and ClaimRewardFull
			// swaps it to full.
			m_RewardImg.sprite = m_NonFullImg;

			Reward currentReward = m_RewardData.CurrentReward;

			switch (currentReward.type)
			{
				case RewardType.Ruby:
					m_RewardType.sprite = m_RubySpr;
					break;

				case RewardType.Lightning:
					m_RewardType.sprite = m_LightningSkill;
					break;

				case RewardType.AddBall:
					m_RewardType.sprite = m_AddBallSkill;
					break;

				case RewardType.Undo:
					m_RewardType.sprite = m_UndoSkill;
					break;

			}

			m_RewardType.SetNativeSize();

			// An amount of 5 shows as "X5".
			m_RewardAmount.text = "X" + m_RewardData.CurrentReward.Amount.ToString();

			m_RewardIncrease.Init(m_RewardProgress, 2.0f);
		}

		private void SetCallback()
		{
			// Earlier callbacks are cleared so repeated updates don't stack several claims.
			m_RewardIncrease.ClearAllCallback();
			m_RewardIncrease.InitCallback(m_RewardData.MaxScore, () => ClaimRewardFull());
		}

		private int GetValueByMode(bool isClear, bool isReshow)
		{
			// A reshow adds nothing and a failed level also returns 0, so the bar only replays its
			// current score.
			if (isReshow)
				return 0;

			switch (m_GameMode)
			{
				case Mode.Classic:
					return m_GameProgress.LastTurnClassic;
				case Mode.OneHundred:
					return m_GameProgress.ScoreBalls100;
				case Mode.Level:
					{
						if (isClear)
						{
							return m_GameProgress.ScoreLevel;
						}
					}
					break;
			}

			return 0;
		}
	}
}
