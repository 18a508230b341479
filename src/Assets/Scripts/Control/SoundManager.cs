/*
 * Plays one-shot sound effects and fades looping themes and ambient sources in and out, depending
 * on the player's saved Sfx and Music flags. Each effect method checks the Sfx flag and then calls
 * playSfx, which creates a child GameObject under the "SfxAnchor" child. That object has its own
 * AudioSource and is named with a string key, so isSfxPlaying can find it by that key and skip
 * overlapping repeats. Update removes at most one finished or destroyed effect object per frame.
 * Themes, heartbeat and rain use AudioSources assigned in the Inspector and fade through a
 * VolumeChange component attached at call time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SndManager : MonoBehaviourSingleton<SndManager>
{

	/// <summary>
	/// Selects which of the five theme AudioSources PlayTheme and ThemeSilence act on; PauseTheme
	/// responds only to MENU.
	/// </summary>
	public enum THEME_TYPE
	{
		INTRO = 0, 
		INTRO_MUSIC, 
		MENU, 
		GAMEPLAY, 
		OUTRO, 
	}
	
	
	/// <summary>
	/// Cached in Awake. Every effect method reads data.SaveData without a null check, so calls made
	/// before Awake throw; PlayTapButton is the one exception.
	/// </summary>
	PersistenceData data;
	
	/// <summary>
	/// Parent for every spawned effect object. It must exist as a direct child named "SfxAnchor",
	/// or Awake throws when Find returns null.
	/// </summary>
	GameObject sfxAnchor;
	
	public AudioClip SfxTapButton;
	public AudioClip SfxTapBlockButton;
	/// <summary>
	/// Indexed by PlayDeathEnemy, which lowers the volume for indices 1 and 2.
	/// </summary>
	public AudioClip[] SfxDeathTab;
	public AudioClip SfxPadLock;
	public AudioClip SfxChestFall;
	public AudioClip SfxChestOpen;
	public AudioClip SfxChestOpenItem;
	public AudioClip SfxChestDiamond;
	public AudioClip SfxBagDiamond;
	public AudioClip SfxBagMoney;
	public AudioClip SfxForge;
	public AudioClip SfxMoneySnd;
	public AudioClip SfxEquipment;
	public AudioClip SfxMapSlide;
	public AudioClip SfxLevelPoint;
	public AudioClip SfxGameOver;
	public AudioClip SfxGameWin;
	
	public AudioClip SfxStar1;
	public AudioClip SfxStar2;
	public AudioClip SfxStar3;
	public AudioClip SfxStar4;
	public AudioClip SfxStar5;
	public AudioClip SfxStar6;
	
	public AudioClip SfxHitEnemy1;
	public AudioClip SfxHitEnemy2;
	
	public AudioClip SfxSkillTeleport;
	public AudioClip SfxSkillShuffle;
	public AudioClip SfxSkillPhoenix;
	public AudioClip SfxTelekinesis;
	public AudioClip SfxDoom;
	public AudioClip SfxBerseker;
	public AudioClip SfxCrystalHarvester;
	public AudioClip SfxLure;
	public AudioClip SfxSmoke;
	public AudioClip SfxSummon;
	public AudioClip SfxRessurection;
	public AudioClip SfxLevelUp;
	public AudioClip SfxShield;
	public AudioClip SfxCellFire;
	public AudioClip SfxCellElectric;
	public AudioClip SfxCellPoison;
	public AudioClip SfxCellIce;
	public AudioClip SfxFreez;
	public AudioClip SfxTornado;
	public AudioClip SfxThunder;
	public AudioClip SfxGate;
	public AudioClip SfxHeal;
	public AudioClip SfxMultiTour;
	
	public AudioClip SfxError;
	public AudioClip SfxCollectCell;
	public AudioClip SfxAddResource;
	public AudioClip SfxAttack1;
	public AudioClip SfxArrow;
	public AudioClip SfxFireLight;
	public AudioClip SfxVampire;
	public AudioClip SfxTrap;
	public AudioClip SfxSlime;
	public AudioClip SfxWeb;
	public AudioClip SfxCellDeactive;
	public AudioClip SfxBomb;
	public AudioClip SfxBombFire;
	
	public AudioClip SfxBossDeath;
	public AudioClip SfxBossJump;
	public AudioClip SfxBossDig;
    public AudioClip SfxBossAbsorb;
    public AudioClip SfxBossOgre;
	public AudioClip SfxBossSkill1;
	public AudioClip SfxBossSkill2;
	public AudioClip SfxBossSkill3;
	public AudioClip SfxBossGenerator;
	public AudioClip SfxBossStone;
	public AudioClip SfxBossCharge;
	public AudioClip SfxBossRockTrans;
	public AudioClip SfxBossDragon;
	
	public AudioClip SfxDiabloMeteor;
	public AudioClip SfxDiabloFatality;
	public AudioClip SfxDiabloDeath;
	
	public AudioClip SfxGameplayBoss;
	public AudioClip SfxGameplayNoBoss;
	
	public AudioSource HeartBeat;
	public AudioSource Rain;
	public AudioSource ThemeIntro;
	public AudioSource ThemeIntroMusic;
	public AudioSource ThemeMenu;
	public AudioSource ThemeGamePlay;
	public AudioSource ThemeOutro;
	
	
	/// <summary>
	/// Every object created by playSfx stays here until Update removes it. isSfxPlaying searches it
	/// by object name, so the name strings act as keys.
	/// </summary>
	private List<GameObject> allSfxObj = new List<GameObject>();
	
	
	void Awake()
	{
		data = PersistenceData.Instance;
		sfxAnchor = gameObject.transform.Find("SfxAnchor").gameObject;
	}
	
	public void PlayMultiTour(){	if (!data.SaveData.Sfx) return;		playSfx(SfxMultiTour, "multitour", 0.6f);}
	
	public void PlayPadLock(){	if (!data.SaveData.Sfx) return;		playSfx(SfxPadLock, "padlock");}
	
	/// <summary>
	/// Reuses the hit clip under a different key, so it neither blocks PlayHitEnemy nor is blocked
	/// by it.
	/// </summary>
	public void PlayHurtPlayer(){	if (!data.SaveData.Sfx) return;		playSfx(SfxHitEnemy1, "hurtplayer");}
	
	public void PlayPayDiamonds(){	if (!data.SaveData.Sfx) return;		playSfx(SfxChestDiamond, "paydiamond");}
	
	public void PlayDiabloDeath()
	{	if (!data.SaveData.Sfx) return;
		playSfx(SfxDiabloDeath, "ddeath");
	}
	
	public void PlayDiabloFatality()
	{	if (!data.SaveData.Sfx) return;
		playSfx(SfxDiabloFatality, "fatality");
	}
	
	public void PlayDiabloMeteor()
	{
		if (!data.SaveData.Sfx) return;
		// The check matches by name against listed objects. A finished meteor stays listed until
		// Update reaps it, so a retrigger in the frames just after it ends can still be skipped.
		if (isSfxPlaying("meteor")) return;
			
		playSfx(SfxDiabloMeteor, "meteor");
	}
	
	public void PlayBossDragon(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossDragon, "dragon");}
	public void PlayBossRockTrans(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossRockTrans, "rocktrans");}
	public void PlayBossCharge(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossCharge, "charge");}
	public void PlayBossStone(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossStone, "stone");}
	public void PlayBossGenerator(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossGenerator, "generator");}
	public void PlayBossSkill3(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossSkill3, "skill3");}
	public void PlayBossSkill2(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossSkill2, "skill2");}
	public void PlayBossSkill1(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossSkill1, "skill1");}
    public void PlayBossAbsord() { if (!data.SaveData.Sfx) return; playSfx(SfxBossAbsorb, "bossabsorb", 0.89f); }
    public void PlayBossOgre() { if (!data.SaveData.Sfx) return; playSfx(SfxBossOgre, "bossogre"); }
	public void PlayBossDeath(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossDeath, "bossdeath");}
	public void PlayBossJump(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossJump, "bossjump", 0.7f);}
	public void PlayBossDig(){	if (!data.SaveData.Sfx) return;		playSfx(SfxBossDig, "bossdig");}
	public void PlaySkillTrap() {	if (!data.SaveData.Sfx) return;	playSfx(SfxTrap, "trap");}
	public void PlaySkillSlime() {	if (!data.SaveData.Sfx) return;	playSfx(SfxSlime, "slime");}
	public void PlayWeb() {	if (!data.SaveData.Sfx) return;	playSfx(SfxWeb, "web");}
	
	public void PlayCellDeactive() {	if (!data.SaveData.Sfx) return;	playSfx(SfxCellDeactive, "celldeactive");}
	
	public void PlayBomb() 
	{	if (!data.SaveData.Sfx) return;
		// Only the "bomb" key is checked; PlayBombFire uses "bombsnd", so the two never block each
		// other.
		if (isSfxPlaying("bomb")) return;
		playSfx(SfxBomb, "bomb", 0.6f);
	}	
	
	public void PlayBombFire() {	if (!data.SaveData.Sfx) return;	playSfx(SfxBombFire, "bombsnd");}
	public void PlayTornado()
	{
		if (!data.SaveData.Sfx) return;		
		playSfx(SfxTornado, "tornado", 0.5f);
	}
	
	public void PlayThunder()
	{	if (!data.SaveData.Sfx) return;		
		playSfx(SfxThunder, "thunder");		
	}
	
	public void PlayTelekinesis() {	if (!data.SaveData.Sfx) return;	playSfx(SfxTelekinesis, "telekinesis");}
	public void PlayDoom() {	if (!data.SaveData.Sfx) return;	playSfx(SfxDoom, "doom");}
	public void PlayBerseker() {	if (!data.SaveData.Sfx) return;	playSfx(SfxBerseker, "berseker");}
	public void PlayCrystalHarv() { if (!data.SaveData.Sfx) return; playSfx(SfxCrystalHarvester, "crystalHarvester");}
	public void PlayLure() {	if (!data.SaveData.Sfx) return;	playSfx(SfxLure, "lure");}
	public void PlaySmoke() {	if (!data.SaveData.Sfx) return;	playSfx(SfxSmoke, "smoke", 0.65f);}
	public void PlayVampier() {	if (!data.SaveData.Sfx) return;	playSfx(SfxVampire, "vampire");}
	public void PlaySummon() {	if (!data.SaveData.Sfx) return;	playSfx(SfxSummon, "summon");}
	public void PlayLevelUp() {	if (!data.SaveData.Sfx) return;	playSfx(SfxLevelUp, "levelup");}
	public void PlayRessurection() {	if (!data.SaveData.Sfx) return;	playSfx(SfxRessurection, "ressurection");}
	public void PlayShield() {	if (!data.SaveData.Sfx) return;	playSfx(SfxShield, "shield", 0.6f);}
	public void PlayChestDiamond() {	if (!data.SaveData.Sfx) return;	playSfx(SfxChestDiamond, "chestdiamond");}
	public void PlayBagDiamond() {	if (!data.SaveData.Sfx) return;	playSfx(SfxBagDiamond, "bagdiamond");}
	public void PlayBagMoney() {	if (!data.SaveData.Sfx) return;	playSfx(SfxBagMoney, "bagmoney");}
	public void PlaySkillPhoenix() {	if (!data.SaveData.Sfx) return;	playSfx(SfxSkillPhoenix, "skillphoenix");}
	/// <summary>
	/// Shares SfxVampire with PlayVampier but under its own key.
	/// </summary>
	public void PlaySkillLifeDrain() {	if (!data.SaveData.Sfx) return;	playSfx(SfxVampire, "skilllifedrain");}
	public void PlaySkillTeleport() {	if (!data.SaveData.Sfx) return;	playSfx(SfxSkillTeleport, "skillTeleport");}
	public void PlaySkillShuffle() {	if (!data.SaveData.Sfx) return;	playSfx(SfxSkillShuffle, "skillshuffle");}
	
	public void PlayCellFire() {	if (!data.SaveData.Sfx) return;	playSfx(SfxCellFire, "cellfire");}
	public void PlayCellElectric() {	if (!data.SaveData.Sfx) return;	playSfx(SfxCellElectric, "cellele");}
	public void PlayCellPoison() {	if (!data.SaveData.Sfx) return;	playSfx(SfxCellPoison, "cellpoison");}
	public void PlayCellIce() {	if (!data.SaveData.Sfx) return;	playSfx(SfxCellIce, "cellice");}
	public void PlayFreez()
	{
		if (!data.SaveData.Sfx) return;		
		if (!isSfxPlaying("freez")) playSfx(SfxFreez, "freez");
	}
	/// <summary>
	/// Only the upper bound is checked, so callers must pass a non-negative index.
	/// </summary>
	public void PlayDeathEnemy(int index)
	{
		if (!data.SaveData.Sfx) return;
		if (index >= SfxDeathTab.Length) return;
			
		// Volume by index: 0 gives 1, 1 gives 0.25, 2 gives 0.75, and 3 or more give 1.
		float vol = 1f;
		if (index == 1) vol = 0.25f;
		else if (index == 2) vol = 0.75f;
		
		playSfx(SfxDeathTab[index], "enemy_death", vol);
	}
	
	/// <summary>
	/// Starts a new hit only when neither variant is still listed, so at most one hit sound from
	/// this method is listed at a time.
	/// </summary>
	public void PlayHitEnemy()
	{
		if (!data.SaveData.Sfx) return;
			
		string sfxName1 = "hit_enemy1";
		bool isPlaying1 = isSfxPlaying(sfxName1);
		string sfxName2 = "hit_enemy2";
		bool isPlaying2 = isSfxPlaying(sfxName2);
		
		if (!isPlaying1 && !isPlaying2)
		{
			// Random.value lies in [0,1]. Above 0.5 it plays clip 1 at volume 0.6; otherwise it
			// plays clip 2 at full volume.
			if (UnityEngine.Random.value > 0.5f) playSfx(SfxHitEnemy1, sfxName1, 0.6f);
			else playSfx(SfxHitEnemy2, sfxName2);	
		}
	}
	
	/// <summary>
	/// Stars 4 to 6 rise in pitch (1.05, 1.12, 1.2). Any num outside 1 to 6 plays nothing.
	/// </summary>
	public void PlayStar(int num)
	{
		if (!data.SaveData.Sfx) return;
			
		if (num == 1)
		{	playSfx(SfxStar1, "star1");}
		else if (num == 2)
		{	playSfx(SfxStar2, "star2");}
		else if (num == 3)
		{	playSfx(SfxStar3, "star3");}
		else if (num == 4)
		{	playSfx(SfxStar4, "star4", 1f, 1.05f);}
		else if (num == 5)
		{	playSfx(SfxStar5, "star5", 1f, 1.12f);}
		else if (num == 6)
		{	playSfx(SfxStar6, "star6", 1f, 1.2f);}
	}
	
	public void PlayGameOver(){	if (!data.SaveData.Sfx) return;		playSfx(SfxGameOver, "gameover");}
	
	public void PlayGameWin(){	if (!data.SaveData.Sfx) return;		playSfx(SfxGameWin, "gamewin");}
	
	public void PlayLevelPoint(){	if (!data.SaveData.Sfx) return;		playSfx(SfxLevelPoint, "levelpoint");}
	
	public void PlayMapSlide(){	if (!data.SaveData.Sfx) return;		playSfx(SfxMapSlide, "mapslide");}
	
	public void PlayEquipment(){	if (!data.SaveData.Sfx) return;		playSfx(SfxEquipment, "equipment");}
	
	public void PlayMoneySnd(){	if (!data.SaveData.Sfx) return;		playSfx(SfxMoneySnd, "moneySnd");}
	
	public void PlayForgeSnd(){	if (!data.SaveData.Sfx) return;		playSfx(SfxForge, "forge");}
	
	public void PlayTapButton()
	{
		// The only effect method that tolerates a missing PersistenceData; the others would throw.
		if (data == null) return;
		if (!data.SaveData.Sfx) return;	
		if (isSfxPlaying("tapbutton")) return;
		
		playSfx(SfxTapButton, "tapbutton");		
	}
	public void PlayTapBlockButton(){	if (!data.SaveData.Sfx) return;		playSfx(SfxTapBlockButton, "tapblockbutton");}
	
	public void PlayChestFall(){	if (!data.SaveData.Sfx) return;		playSfx(SfxChestFall, "chestfall");}
	
	public void PlayChestOpen(){	if (!data.SaveData.Sfx) return;		playSfx(SfxChestOpen, "chestopen", 0.5f);}
	
	public void PlayChestOpenItem(){	if (!data.SaveData.Sfx) return;		playSfx(SfxChestOpenItem, "chestopenitem", 0.5f);}
	
	public void PlayError(){	if (!data.SaveData.Sfx) return;		playSfx(SfxError, "error");}
	
	public void PlayCollectCell(){	if (!data.SaveData.Sfx) return;		playSfx(SfxCollectCell, "collect", 1f, 1.25f);}
	
	/// <summary>
	/// Quiet (0.25) and pitched up 1.5 times; a pitch above 1 also shortens playback.
	/// </summary>
	public void PlayAddResource(){	if (!data.SaveData.Sfx) return;		playSfx(SfxAddResource, "resource", 0.25f, 1.5f);}
	
	public void PlayAttack1(){	if (!data.SaveData.Sfx) return;		playSfx(SfxAttack1, "attack1");}
	
	public void PlayArrow(){	if (!data.SaveData.Sfx) return;		playSfx(SfxArrow, "arrow");}
	
	public void PlayFireLight(){	if (!data.SaveData.Sfx) return;		
		if (!isSfxPlaying("firelight")) playSfx(SfxFireLight, "firelight");
	}	

    public void PlayOpenGate() { if (!data.SaveData.Sfx) return; playSfx(SfxGate, "gate"); }
    
    public void PlayHeal() {if (!data.SaveData.Sfx) return; playSfx(SfxHeal, "heal");}
    
    
	/// <summary>
	/// Does not check the Sfx flag itself, so direct callers bypass the setting. The returned
	/// object can be kept by callers, but Update destroys it once its source stops playing.
	/// </summary>
	public GameObject playSfx(AudioClip clip, string name, float vol = 1f, float pitch = 1f)
	{
		GameObject obj = new GameObject("SfxObject");
		obj.transform.parent = sfxAnchor.transform;
		// The name given on construction is replaced here. This key is the only thing isSfxPlaying
		// matches on.
		obj.name = name;
		AudioSource src = obj.AddComponent<AudioSource>();
		src.volume = vol;
		src.clip = clip;
		src.pitch = pitch;
		src.Play();
		allSfxObj.Add(obj);
				
		return obj;
	}
	
	
	
	/// <summary>
	/// Chooses the boss or non-boss clip, then fades in from silence to a fixed 0.5.
	/// </summary>
	public void PlayThemeGamePlay(bool boss)
	{
		if (data.SaveData.Music)
		{
			if (boss) ThemeGamePlay.clip = SfxGameplayBoss;
			else ThemeGamePlay.clip = SfxGameplayNoBoss;
				
			// Volume is zeroed before Play because VolumeChange.Lunch reads the current volume as
			// its fade start.
			ThemeGamePlay.volume = 0f;
			ThemeGamePlay.Play();
			
			VolumeChange vc = ThemeGamePlay.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(true, 0.5f);
		}
	}
	
	/// <summary>
	/// Every branch fades its source from 0 up to maxVol, and nothing happens while Music is off.
	/// GAMEPLAY plays whatever clip ThemeGamePlay currently holds, possibly one set earlier by
	/// PlayThemeGamePlay.
	/// </summary>
	public void PlayTheme(THEME_TYPE type, float maxVol = 1f)
	{
		if (type == THEME_TYPE.MENU)
		{
			if (data.SaveData.Music)
			{
				ThemeMenu.volume = 0f;
				ThemeMenu.Play();
				VolumeChange vc = ThemeMenu.transform.gameObject.AddComponent<VolumeChange>();
				vc.Lunch(true, maxVol);
			}
		}
		else if (type == THEME_TYPE.GAMEPLAY)
		{
			if (data.SaveData.Music)
			{
				ThemeGamePlay.volume = 0f;
				ThemeGamePlay.Play();
				VolumeChange vc = ThemeGamePlay.transform.gameObject.AddComponent<VolumeChange>();
				vc.Lunch(true, maxVol);
			}
		}
		else if (type == THEME_TYPE.INTRO)
		{
			if (data.SaveData.Music)
			{
				ThemeIntro.volume = 0f;
				ThemeIntro.Play();
				VolumeChange vc = ThemeIntro.transform.gameObject.AddComponent<VolumeChange>();
				vc.Lunch(true, maxVol);
			}
		}
		else if (type == THEME_TYPE.INTRO_MUSIC)
		{
			if (data.SaveData.Music)
			{
				ThemeIntroMusic.volume = 0f;
				ThemeIntroMusic.Play();
				VolumeChange vc = ThemeIntroMusic.transform.gameObject.AddComponent<VolumeChange>();
				vc.Lunch(true, maxVol);
			}
		}
		else if (type == THEME_TYPE.OUTRO)
		{
			if (data.SaveData.Music)
			{
				ThemeOutro.volume = 0f;
				ThemeOutro.Play();
				VolumeChange vc = ThemeOutro.transform.gameObject.AddComponent<VolumeChange>();
				vc.Lunch(true, maxVol);
			}
		}
	}
	
	/// <summary>
	/// Types other than MENU are ignored, and nothing happens while Music is off.
	/// </summary>
	public void PauseTheme(THEME_TYPE type, bool pause)
	{
		if (type == THEME_TYPE.MENU)
		{
			if (data.SaveData.Music) 
			{
				if (pause) ThemeMenu.Pause();
				else ThemeMenu.UnPause();
			}
		}
	}
	
	/// <summary>
	/// Fades the chosen theme to 0 and then stops it, whatever the Music flag is.
	/// </summary>
	public void ThemeSilence(THEME_TYPE type)
	{
		if (type == THEME_TYPE.MENU)
		{
			VolumeChange vc = ThemeMenu.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(false, 0f);
		}
		else if (type == THEME_TYPE.GAMEPLAY)
		{
			VolumeChange vc = ThemeGamePlay.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(false, 0f);
		}
		else if (type == THEME_TYPE.INTRO)
		{
			VolumeChange vc = ThemeIntro.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(false, 0f);
		}
		else if (type == THEME_TYPE.INTRO_MUSIC)
		{
			VolumeChange vc = ThemeIntroMusic.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(false, 0f);
		}
		else if (type == THEME_TYPE.OUTRO)
		{
			VolumeChange vc = ThemeOutro.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(false, 0f);
		}
	}
	
	/// <summary>
	/// Not gated by the Sfx or Music flags. Turning on restarts the loop from silence; turning off
	/// fades out only if it is playing.
	/// </summary>
	public void PlayHeartBeat(bool on)
	{
		if (on)
		{
			HeartBeat.volume = 0f;
			HeartBeat.Play();
			VolumeChange vc = HeartBeat.transform.gameObject.GetComponent<VolumeChange>();
			// DestroyImmediate removes the running fade at once. A deferred Destroy would let the
			// old component keep writing the volume for the rest of this frame alongside the new
			// one.
			if (vc != null) UnityEngine.Object.DestroyImmediate(vc);
			vc = HeartBeat.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(true, 1f);
		}
		else
		{
			// Skipping a stopped source avoids attaching a fade that would only stop it again.
			if (HeartBeat.isPlaying)
			{
				VolumeChange vc = HeartBeat.transform.gameObject.GetComponent<VolumeChange>();
				if (vc != null) UnityEngine.Object.DestroyImmediate(vc);
				vc = HeartBeat.transform.gameObject.AddComponent<VolumeChange>();
				vc.Lunch(false, 0f);
			}
		}
	}
	
	public void PlayRain(bool on)
	{
		if (on)
		{
			Rain.volume = 0f;
			Rain.Play();
			// Same replace-the-running-fade step as in PlayHeartBeat, for the same reason.
			VolumeChange vc = Rain.transform.gameObject.GetComponent<VolumeChange>();
			if (vc != null) UnityEngine.Object.DestroyImmediate(vc);
			vc = Rain.transform.gameObject.AddComponent<VolumeChange>();
			vc.Lunch(true, 1f);
		}
		else
		{
			if (Rain.isPlaying)
			{
				VolumeChange vc = Rain.transform.gameObject.GetComponent<VolumeChange>();
				if (vc != null) UnityEngine.Object.DestroyImmediate(vc);
				vc = Rain.transform.gameObject.AddComponent<VolumeChange>();
				vc.Lunch(false, 0f);
			}
		}
	}
	
	
		
	/// <summary>
	/// After each removal the loop breaks, so the list is never indexed past a shifted element.
	/// Five sounds finishing together therefore take five frames to clear.
	/// </summary>
	private void Update()
	{
		for (int i = 0; i < allSfxObj.Count; ++i)
		{
			// Unity's overloaded == treats destroyed objects as null, which catches effect objects
			// destroyed elsewhere.
			if (allSfxObj[i] == null)
			{
				allSfxObj.RemoveAt(i);
				break;				
			}
			
			AudioSource src = allSfxObj[i].GetComponent<AudioSource>();
			if (!src.isPlaying)
			{
				// Destroy is deferred to the end of the frame, but the entry leaves the list now,
				// so isSfxPlaying stops seeing it immediately.
				Destroy(allSfxObj[i]);
				allSfxObj.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// True while any listed object has this name. A sound that has ended still counts until Update
	/// reaps its object.
	/// </summary>
	private bool isSfxPlaying(string name)
	{
		for (int i = 0; i < allSfxObj.Count; ++i)
		{
			if (allSfxObj[i] == null) continue;
			
			if (allSfxObj[i].name == name)
			{
				return true;
			}
		}
		
		return false;
	}
}



/// <summary>
/// One-shot fade for an AudioSource on the same GameObject. Lunch must be called right after
/// AddComponent, and the component removes itself when the target is reached.
/// </summary>
public class VolumeChange: MonoBehaviour
{	
	private AudioSource myAudio;
	
	private float cnt;
	private float from;
	private float to;
	
	private bool up;
	
	
	/// <summary>
	/// Captures the current volume as the start. upVol is used only when fading up; fading down
	/// always targets 0.
	/// </summary>
	public void Lunch(bool upV, float upVol)
	{
		myAudio = gameObject.GetComponent<AudioSource>();
		
		from = myAudio.volume;
		cnt = 0;
		up = upV;
		if (up)
		{
			to = upVol;
		}
		else to = 0;
	}
	
	private void Update()
	{
		// cnt rises 4 per second and Lerp clamps t at 1, so a fade takes at most 0.25 s. Example:
		// from 0 to 0.5, after 0.1 s cnt is 0.4 and the volume is 0.2.
		cnt += Time.deltaTime * 4f;
		myAudio.volume = Mathf.Lerp(from, to, cnt);	
		// Within 0.005 the volume snaps to the target, which ends the fade slightly before t
		// reaches 1.
		if (Mathf.Abs(myAudio.volume - to) < 0.005f)
		{
			myAudio.volume = to;
			// Only a fade down stops the source; a fade up leaves it playing at the target volume.
			if (!up) myAudio.Stop();				
			// Destroys only this component, not the GameObject or its AudioSource.
			Destroy(this);
		}
	}
}
