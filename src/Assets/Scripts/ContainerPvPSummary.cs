/*
 * Shows the end-of-duel summary of an online match: each opening adds one point to the local or
 * the opponent score, then lays out avatars, win or lose markers and scores with the master client
 * drawn on the left. Play-again ticks are redrawn by RefreshPlayAgain from the shared networkGame
 * state, which ClickPlayAgain changes through MarkPlayAgain; ClickBackToTown leaves the Photon
 * room.
 */
using UnityEngine;

public class ContainerPvPSummary : MonoBehaviour {
	public UI2DSprite		SprLeftAvatar;
	public GameObject		LeftWin;
	public GameObject		LeftLose;
	public GameObject		LeftShine;
	public GameObject		LeftOk;
	public GameObject		LeftNot;
	public UI2DSprite		SprRightAvatar;
	public GameObject		RightWin;
	public GameObject		RightLose;
	public GameObject		RightShine;
	public GameObject		RightOk;
	public GameObject		RightNot;
	public UILabel			RightScore;
	public UILabel			LeftScore;

	/// In an online game the duel's end opens its summary (score, play again, back to town): true when it did.
	public static bool OpenAtDuelsEnd(bool win) {
		if (!MonoBehaviourSingleton<GameLogic>.Instance.IsOnlineGame()) return false;
		MonoBehaviourSingleton<MainGUI>.Instance.GetComponentInChildren<ContainerPvPSummary>(true).OpenWindow(win);
		return true;
	}

	public void OpenWindow(bool win) {
		MonoBehaviourSingleton<GameLogic>.Instance.menuPvP.TourOff();
		this.gameObject.SetActive(true);

		// All tick and result markers are hidden first; the branches below then turn on only the
		// ones for this result.
		LeftOk.SetActive(false);
		LeftNot.SetActive(false);

		RightOk.SetActive(false);
		RightNot.SetActive(false);

		LeftWin.SetActive(false);
		LeftLose.SetActive(false);
		LeftShine.SetActive(false);

		RightWin.SetActive(false);
		RightLose.SetActive(false);
		RightShine.SetActive(false);

		PlayerProfileSet p = Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");

		if (win){
			MonoBehaviourSingleton<GameLogic>.Instance.networkGame.ScoreMe += 1;
		} else {
			MonoBehaviourSingleton<GameLogic>.Instance.networkGame.ScoreOpponent += 1;
		}

		// The master client shows itself on the left, so a local win marks left as winner and
		// right as loser; the other branch mirrors this, and both players see the master on the
		// left.
		if (PhotonNetwork.isMasterClient){
			SprLeftAvatar.sprite2D = p.GetSpriteId(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId, 2);
			SprRightAvatar.sprite2D = p.GetSpriteId(MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentPhotoId, 2);
			left(win);
			right(!win);
			LeftScore.text = MonoBehaviourSingleton<GameLogic>.Instance.networkGame.ScoreMe.ToString();
			RightScore.text = MonoBehaviourSingleton<GameLogic>.Instance.networkGame.ScoreOpponent.ToString();
		} else {
			SprLeftAvatar.sprite2D = p.GetSpriteId(MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentPhotoId, 2);
			SprRightAvatar.sprite2D = p.GetSpriteId(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId, 2);
			left(!win);
			right(win);
			LeftScore.text = MonoBehaviourSingleton<GameLogic>.Instance.networkGame.ScoreOpponent.ToString();
			RightScore.text = MonoBehaviourSingleton<GameLogic>.Instance.networkGame.ScoreMe.ToString();
		}

		RefreshPlayAgain();
	}

	/// <summary>
	/// A win shows the win marker and the shine and hides lose; a loss shows only the lose marker.
	/// </summary>
	void left(bool win) {
		LeftWin.SetActive(win);
		if (win){
			LeftLose.SetActive(false);
		} else {
			LeftLose.SetActive(true);
		}
		LeftShine.SetActive(win);
	}
	void right(bool win) {
		RightWin.SetActive(win);
		if (win){
			RightLose.SetActive(false);
		} else {
			RightLose.SetActive(true);
		}
		RightShine.SetActive(win);
	}

	public void ClickBackToTown () {
		PhotonNetwork.LeaveRoom();
	}

	public void ClickPlayAgain () {
		MonoBehaviourSingleton<GameLogic>.Instance.networkGame.MarkPlayAgain();
	}

	public void RefreshPlayAgain () {

		if (PhotonNetwork.isMasterClient){
			// A value of 1 means the local player asked to play again; the tick goes on the side
			// where that player is drawn.
			if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.MePlayAgain == 1){
				LeftOk.SetActive(true);
			}
		} else {
			if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.MePlayAgain == 1){
				RightOk.SetActive(true);
			}
		}

		// MeSide decides which side gets the opponent's mark: -1 puts it right, 1 left.
		// OpponentPlayAgain 1 shows the tick, -1 the refusal mark, and any other value leaves both
		// as they are.
		if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.MeSide == -1){

			if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentPlayAgain == 1){
				RightOk.SetActive(true);
				RightNot.SetActive(false);
			}
			if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentPlayAgain == -1){
				RightOk.SetActive(false);
				RightNot.SetActive(true);
			}
		} else if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.MeSide == 1){

			if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentPlayAgain == 1){
				LeftOk.SetActive(true);
				LeftNot.SetActive(false);
			}
			if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentPlayAgain == -1){
				LeftOk.SetActive(false);
				LeftNot.SetActive(true);
			}
		}
	}
}
