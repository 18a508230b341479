/*
 * Asks the player to confirm surrender in a network game; opening is ignored after game over, and
 * yes calls GameLogic.Surrender before hiding.
 */
using UnityEngine;

public class ContainerPvPSurrender : MonoBehaviour {

	public void OpenWindow() {
		if (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.State == NetworkGameLogic.STATE_GAME.S_GAMEOVER){
			return;
		}
		this.gameObject.SetActive(true);
	}
	public void ClickYes () {
		MonoBehaviourSingleton<GameLogic>.Instance.Surrender();
		this.gameObject.SetActive(false);
	}
	public void ClickNo () {
		this.gameObject.SetActive(false);
	}
}
