/*
 * Mirrors the player's diamond total in a UILabel, polling PersistenceData each frame and writing
 * the text only when the value differs from the cached one.
 */
using UnityEngine;

public class DisplayDiamonds : MonoBehaviour {
    
	private UILabel label;
	
	private PersistenceData persistanceData;
	
	int _value = -1;
	
	// Use this for initialization
	void Start () {
		if (persistanceData == null){
			persistanceData = MonoBehaviourSingleton<PersistenceData>.Instance;
		}
		if(label == null) label = this.GetComponent<UILabel>();
		UpdateValue();
	}
	
	// Update is called once per frame
	void Update () {
		UpdateValue();
	}
	
	
	private void UpdateValue(){
		if (_value != persistanceData.SaveData.PlyStats.StatsDiamonds){
			_value = persistanceData.SaveData.PlyStats.StatsDiamonds;
			label.text = _value.ToString();
		}
	}
}
