/*
 * Drives one hero portrait in the tavern list. Clicking it highlights it, clears the highlight on
 * the container's other items and previews the face. PickHero stores the hero as the player's
 * portrait, saves, and asks the container to refresh every item. Initialize must run before any
 * click, since the handlers use the container it stores.
 */
using UnityEngine;

public class SelectHeroTavern : MonoBehaviour {
	public int heroID;
	public UI2DSprite heroSprite;
	public GameObject glow;
	public GameObject picked;
	public UIButton button;

	private TavernContainer tavernContainer;
	public int price;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void Initialize (TavernContainer tavernContainer, PlayerProfileSet profilePlayerSet) {
		this.tavernContainer = tavernContainer;
		heroSprite.sprite2D = profilePlayerSet.GetSpriteId(heroID, 0);
		glow.SetActive(false);
		picked.SetActive(false);
		button.isEnabled = true;
	}

	public void OnSelectHeroClicked(){
		// A click on an item that is already highlighted skips the reselection but still plays the
		// tap sound.
		if (!glow.activeSelf) {

			SetSelected(true);
			foreach (var item in tavernContainer.characterItems) {
				if (item != this) {
					item.SetSelected(false);
				}
			}

			tavernContainer.UpdatePlayerFace(heroID);
		}
		SndManager.Instance.PlayTapButton();

	}

	public void PickHero(){
		Debug.Log("SELECT HERO : " + heroID);
		PersistenceData.Instance.SaveData.PlayerPortraitId = heroID;
		PersistenceData.Instance.Save();
		tavernContainer.UpdatePlayerFace(heroID);
		tavernContainer.RefreshCharacterItems();
	}

	public void State_Basic(){
		glow.SetActive(false);
		picked.SetActive(false);
		button.isEnabled = true;
	}

	/// <summary>
	/// Same as State_Basic, except the button is disabled.
	/// </summary>
	public void State_Inactive(){
		glow.SetActive(false);
		picked.SetActive(false);
		button.isEnabled = false;
	}

	public void SetPicked(bool value) {
		picked.SetActive(value);
	}

	public void SetSelected(bool value) {
		glow.SetActive(value);
	}

	public void SetUnlocked(bool value) {
		if (value) {
			heroSprite.color = Color.white;
			button.defaultColor = Color.white;
		} else {
			heroSprite.color = Color.gray;
			button.defaultColor = Color.gray;
		}
	}

	[ContextMenu("Update Icon")]
	private void UpdateIcon(){
		// Context-menu helper that loads the sprite set from Resources and sets the icon without
		// needing Initialize.
		PlayerProfileSet profilePlayerSet = Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");
		heroSprite.sprite2D = profilePlayerSet.GetSpriteId(heroID, 0);
	}
}
