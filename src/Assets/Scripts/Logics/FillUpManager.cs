/*
 * Keeps a pool of copies of the Gem prefab parked off-screen, and gives the world point a gem of
 * each type should fly to. Start fills poolFree with Size copies. GetGem moves the first free gem
 * into poolUse, and when none is free it first makes one more and raises Size. CleanGem resets a
 * gem and moves it back. Both methods log an error when the two lists together no longer hold Size
 * gems.
 */
using System.Collections.Generic;
using UnityEngine;

public class FillUpManager : MonoBehaviourSingleton<FillUpManager>
{
	public Camera CameraNGUI;
	public Transform TransAttack;
	public Transform TransHealth;
	public Transform TransMana;
	public Transform TransMoney;
	public Transform TransExp;
	public GameObject Gem;
	/// <summary>
	/// Starting pool count, grown by GetGem, and the total that poolFree and poolUse must add up
	/// to.
	/// </summary>
	public int Size = 49;
	 
	private List<GemMove> poolFree = new List<GemMove>();
	private List<GemMove> poolUse = new List<GemMove>();
	/// <summary>
	/// Far off-screen spot where idle gems wait.
	/// </summary>
	private Vector3 trash = new Vector3(-1000.0f, 1000.0f, 0.0f);
 
	private void Start()
	{
		for (int i = 0; i < Size; i++)
		{
			GameObject item = Instantiate(Gem);

			var gemmove = item.GetComponent<GemMove>();

			gemmove.Clean();

			gemmove.name = Gem.name;

			gemmove.transform.parent = transform;
			               
			gemmove.transform.position = trash;

			poolFree.Add(gemmove);
		}
	}
	             
	public GemMove GetGem()
	{
		// The pool grows by one gem at a time, so Size tracks every gem ever made.
		if (poolFree.Count <= 0)
		{
			GameObject item = Instantiate(Gem);

			var gemmove = item.GetComponent<GemMove>();

			gemmove.Clean();

			gemmove.name = Gem.name;

			gemmove.transform.parent = transform;
			               
			gemmove.transform.position = trash;

			poolFree.Add(gemmove);

			Size++;
		}
		                 
		// Always hands out the head of the free list; RemoveAt(0) then shifts the rest down.
		GemMove itemPool = poolFree[0];
		                 
		poolFree.RemoveAt(0);

		poolUse.Add(itemPool);
		                 
		if (poolFree.Count + poolUse.Count != Size)
			Debug.LogError("Wrong size");

		return itemPool;
	}
	             
	public void CleanGem(GemMove toCleanGem)
	{
		toCleanGem.Clean();
		                 
		toCleanGem.transform.position = trash;
		                 
		if (!poolUse.Contains(toCleanGem))
			Debug.LogError("Dont exist in UsePool");

		if (poolFree.Contains(toCleanGem))
			Debug.LogError("Exist in poolFree");

		poolUse.Remove(toCleanGem);
		poolFree.Add(toCleanGem);

		if (poolFree.Count + poolUse.Count != Size)
			Debug.LogError("Wrong size");
	}

	/// <summary>
	/// Maps the type's UI anchor from the NGUI camera into the main camera's world: world to
	/// screen, then screen to world. The screen point's z, its distance from the NGUI camera,
	/// becomes the depth in front of the main camera. Any other type gives Vector3.zero.
	/// </summary>
	public Vector3 GetFillUpPosition(GemMove gem)
	{
		if (gem.Type == Cell.TYPE.T_ATTACK)
		{
			Vector3 pos = CameraNGUI.WorldToScreenPoint(TransAttack.position); 
			return Camera.main.ScreenToWorldPoint(pos);
		}else if (gem.Type == Cell.TYPE.T_MANA)
		{
			Vector3 pos = CameraNGUI.WorldToScreenPoint(TransMana.position);
			return Camera.main.ScreenToWorldPoint(pos);
		}else if (gem.Type == Cell.TYPE.T_HEALTH)
		{
			Vector3 pos = CameraNGUI.WorldToScreenPoint(TransHealth.position);
			return Camera.main.ScreenToWorldPoint(pos);
		}else if (gem.Type == Cell.TYPE.T_EXP)
		{
			Vector3 pos = CameraNGUI.WorldToScreenPoint(TransExp.position);
			return Camera.main.ScreenToWorldPoint(pos);
		}else if (gem.Type == Cell.TYPE.T_MONEY)
		{
			Vector3 pos = CameraNGUI.WorldToScreenPoint(TransMoney.position);
			return Camera.main.ScreenToWorldPoint(pos);
		}else
		{
			return Vector3.zero;	
		}
	}
	             
	public void Reset()
	{
	}
}
