/*
 * Drives a seven-layer parallax town scene from the device accelerometer and spawns walking people
 * on four of its people layers. Awake sets the frame rate and camera size, caches each layer's
 * starting position, scales the offset ranges and collects the PathT routes found under people
 * layers 2, 4, 5 and 6. Each Update first counts down four spawn timers, then turns tilt into a
 * 0..1 value per axis. It eases smoothed values toward that target and moves every layer by its
 * own range, so higher-numbered layers, whose ranges are wider, shift further.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownLogic : MonoBehaviour {

	public Transform Layer0;
	public Transform Layer1;
	public Transform Layer2;
	public Transform Layer3;
	public Transform Layer4;
	public Transform Layer5;
	public Transform Layer6;
	
	public Transform PeopleAnchor;
	Transform layer1People;
	Transform layer2People;
	Transform layer3People;
	Transform layer4People;
	Transform layer5People;
	Transform layer6People;
	
	Vector3 layer0BasePos;
	Vector3 layer1BasePos;
	Vector3 layer2BasePos;
	Vector3 layer3BasePos;
	Vector3 layer4BasePos;
	Vector3 layer5BasePos;
	Vector3 layer6BasePos;
	
	/// <summary>
	/// Multiplier applied once in Awake to every layer range; for example Layer6_Range becomes
	/// (-0.525, 0.525).
	/// </summary>
	float scale = 1.5f;
	
	Vector2 Layer0_Range = new Vector2(-0.05f,0.05f);
	Vector2 Layer1_Range = new Vector2(-0.1f,0.1f);
	Vector2 Layer2_Range = new Vector2(-0.15f,0.15f);
	Vector2 Layer3_Range = new Vector2(-0.2f,0.2f);
	Vector2 Layer4_Range = new Vector2(-0.25f,0.25f);
	Vector2 Layer5_Range = new Vector2(-0.3f,0.3f);
	Vector2 Layer6_Range = new Vector2(-0.35f,0.35f);
	
	/// <summary>
	/// Per-level spawn countdowns in seconds. They start at 0, so each of the four levels spawns
	/// one person on the first Update.
	/// </summary>
	float ttRPeople0;
	float ttRPeople1;
	float ttRPeople2;
	float ttRPeople3;
	
	List<PathT> layer2Arr = new List<PathT>();
	List<PathT> layer4Arr = new List<PathT>();
	List<PathT> layer5Arr = new List<PathT>();
	List<PathT> layer6Arr = new List<PathT>();
	
	[Range(0f, 1f)]
	public float TransPercentX = 0.5f;
	[Range(0f, 1f)]
	public float TransPercentY = 0.5f;
	
	/// <summary>
	/// Replaced in Awake by prepareCamera with the size actually given to the main camera.
	/// </summary>
	public static float CameraSize = Helpers.LerpValuesByAspects(1.8f, 1.98f); // Camera size for current town parallax

    /// <summary>
    /// The -1 values are placeholders: Awake seeds lerpX and lerpY, and Update overwrites accInputX
    /// and accInputY every frame.
    /// </summary>
    private float accInputX = -1f;
    private float accInputY = -1f;
    private float lerpX = -1f;
    private float lerpY = -1f;

	void Awake()
	{
		Application.targetFrameRate = 30;
		prepareCamera();
		
		// transLayers dereferences all six of these children every frame, so PeopleAnchor must
		// contain children named Layer1 to Layer6.
		layer1People = PeopleAnchor.Find("Layer1");
		layer2People = PeopleAnchor.Find("Layer2");
		layer3People = PeopleAnchor.Find("Layer3");
		layer4People = PeopleAnchor.Find("Layer4");
		layer5People = PeopleAnchor.Find("Layer5");
		layer6People = PeopleAnchor.Find("Layer6");

        // Captured before the first transLayers call because transLayers sets absolute positions
        // as base plus offset; capturing later would fold an offset into the base.
        layer0BasePos = Layer0.position;
        layer1BasePos = Layer1.position;
		layer2BasePos = Layer2.position;
		layer3BasePos = Layer3.position;
		layer4BasePos = Layer4.position;
		layer5BasePos = Layer5.position;
		layer6BasePos = Layer6.position;

		
		// Ranges are instance fields scaled here exactly once, before any offset is computed from
		// them.
		Layer0_Range *= scale;
		Layer1_Range *= scale;
		Layer2_Range *= scale;
		Layer3_Range *= scale;
		Layer4_Range *= scale;
		Layer5_Range *= scale;
		Layer6_Range *= scale;

        // Seeding the smoothed values with the inspector percentages makes the first frame start
        // from them instead of easing in from -1.
        lerpX = TransPercentX;
        lerpY = TransPercentY;
		transLayers(TransPercentX,TransPercentY);

		// addPerson picks a route with Random.Range(0, Count), so each of these four anchors needs
		// at least one child carrying a PathT.
		for(int i = 0; i < layer2People.childCount; i++)
		{
			layer2Arr.Add(layer2People.GetChild(i).GetComponent<PathT>());
		}
		for(int i = 0; i < layer4People.childCount; i++)
		{
			layer4Arr.Add(layer4People.GetChild(i).GetComponent<PathT>());
		}
		for(int i = 0; i < layer5People.childCount; i++)
		{
			layer5Arr.Add(layer5People.GetChild(i).GetComponent<PathT>());
		}
		for(int i = 0; i < layer6People.childCount; i++)
		{
			layer6Arr.Add(layer6People.GetChild(i).GetComponent<PathT>());
		}
	}


	// Update is called once per frame
	void Update() 
	{
		updatePeople();

        // X is clamped to [-0.5, 0.5] and shifted to [0, 1]; for example a tilt of 0.2 becomes 0.7
        // and a tilt of -0.9 becomes 0.
        accInputX = Input.acceleration.x;
        if (accInputX < -0.5f)
        {
            accInputX = -0.5f;
        }
        else if (accInputX > 0.5f)
        {
            accInputX = 0.5f;
        }
        // set range [0f; 1f]
        accInputX += 0.5f;

        // repeat for Y
        accInputY = Input.acceleration.y + 0.5f;
        if (accInputY < -0.5f)
        {
            accInputY = -0.5f;
        }
        else if (accInputY > 0.5f)
        {
            accInputY = 0.5f;
        }
        accInputY += 0.5f;

        TransPercentX = accInputX;
        TransPercentY = accInputY;

        // The 0.005 threshold stops easing once close enough. At 30 fps, t is about 4/30 ≈ 0.13,
        // so each frame covers about 13% of the remaining gap.
        if (Mathf.Abs(lerpX - TransPercentX) >= 0.005f)
        {
            lerpX = Mathf.Lerp(lerpX, TransPercentX, Time.deltaTime * 4f);
        }
        if (Mathf.Abs(lerpY - TransPercentY) >= 0.005f)
        {
            lerpY = Mathf.Lerp(lerpY, TransPercentY, Time.deltaTime * 4f);
        }

        transLayers(lerpX, lerpY);
	}
	
	
	/// <summary>
	/// Four independent timers, one per spawn level 0 to 3. Adding the new delay with += instead of
	/// assigning it carries over any overshoot from a long frame.
	/// </summary>
	void updatePeople()
	{
		ttRPeople0 -= Time.deltaTime;
		ttRPeople1 -= Time.deltaTime;
		ttRPeople2 -= Time.deltaTime;
		ttRPeople3 -= Time.deltaTime;
		
		if(ttRPeople0 <= 0)
		{
			ttRPeople0 += Random.Range(5f,15f);
			addPerson(0);
		}
		
		if(ttRPeople1 <= 0)
		{
			ttRPeople1 += Random.Range(5f,15f);
			addPerson(1);
		}
		
		if(ttRPeople2 <= 0)
		{
			ttRPeople2 += Random.Range(5f,15f);
			addPerson(2);
		}
		
		if(ttRPeople3 <= 0)
		{
			ttRPeople3 += Random.Range(5f,15f);
			addPerson(3);
		}
	}
	
	
	/// <summary>
	/// Maps a spawn level to a route list, type value, pool index for GetPerson, speed range and
	/// parent transform. Level 0 uses the layer 2 routes with index 0 and a 0.75 scale, level 1
	/// uses layer 4 with index 0, level 2 uses layer 5 with index 2, and level 3 uses layer 6 with
	/// index 3. Any other level leaves person null, and so does a null result from GetPerson; in
	/// both cases nothing starts walking.
	/// </summary>
	void addPerson(int level)
	{
		int type = 0;
		float speed = -1f;
		PathT way = null;
        PersonBeh person = null;
		
		if(level == 0)
		{
			type = 7;
			
			way = layer2Arr[Random.Range(0,layer2Arr.Count)];
			
			person = MonoBehaviourSingleton<PeopleManager>.Instance.GetPerson(0);
			if (person != null)
			{
				// Parenting to the people layer makes the person move with that layer's parallax
				// offset.
				person.transform.parent = layer2People;
				person.transform.localScale = new Vector3(0.75f,0.75f,1f);
				speed = Random.Range(0.1f,0.2f);
			}
		}
		else if(level == 1)
		{
			type = 27;
			
			way = layer4Arr[Random.Range(0,layer4Arr.Count)];
		
			person = MonoBehaviourSingleton<PeopleManager>.Instance.GetPerson(0);
			if (person != null)
			{
				speed = Random.Range(0.15f,0.25f);
				person.transform.parent = layer4People;
			}
			
		}else if(level == 2)
		{
			type = 37;
			
			way = layer5Arr[Random.Range(0,layer5Arr.Count)];
			
			person = MonoBehaviourSingleton<PeopleManager>.Instance.GetPerson(2);
			if (person != null)
			{
				speed = Random.Range(0.25f,0.3f);
				person.transform.parent = layer5People;
			}
		}else if(level == 3)
		{
			type = 47;
			
			way = layer6Arr[Random.Range(0,layer6Arr.Count)];
		
			person = MonoBehaviourSingleton<PeopleManager>.Instance.GetPerson(3);
			if (person != null)
			{
				speed = Random.Range(0.3f,0.35f);
				person.transform.parent = layer6People;
			}
		}

        if (person != null)
        {
            person.StartWalk(level, way, type, speed);
        }
	}
	
	
	/// <summary>
	/// Picks the orthographic size from the two sizes set on TownCameraControl and copies it into
	/// the static CameraSize for other code to read.
	/// </summary>
	void prepareCamera()
	{
		Camera.main.orthographicSize = Helpers.LerpValuesByAspects(MonoBehaviourSingleton<TownCameraControl>.Instance.CameraSizeIPHONE, MonoBehaviourSingleton<TownCameraControl>.Instance.CameraSizeIPAD);
		CameraSize = Camera.main.orthographicSize;
	}
	
	
	/// <summary>
	/// Each axis maps 0..1 linearly across the layer's range, and Y uses half of it. With the
	/// scaled Layer6 range, x = 0.5 gives 0, x = 1 gives +0.525 and y = 1 gives +0.2625.
	/// </summary>
	void transLayers(float x,float y)
	{
		Layer0.position = layer0BasePos + new Vector3(Mathf.Lerp(Layer0_Range.x,Layer0_Range.y,x),Mathf.Lerp(Layer0_Range.x*0.5f,Layer0_Range.y*0.5f,y),0);
		Layer1.position = layer1BasePos + new Vector3(Mathf.Lerp(Layer1_Range.x,Layer1_Range.y,x),Mathf.Lerp(Layer1_Range.x*0.5f,Layer1_Range.y*0.5f,y),0);
		Layer2.position = layer2BasePos + new Vector3(Mathf.Lerp(Layer2_Range.x,Layer2_Range.y,x),Mathf.Lerp(Layer2_Range.x*0.5f,Layer2_Range.y*0.5f,y),0);
		Layer3.position = layer3BasePos + new Vector3(Mathf.Lerp(Layer3_Range.x,Layer3_Range.y,x),Mathf.Lerp(Layer3_Range.x*0.5f,Layer3_Range.y*0.5f,y),0);
		Layer4.position = layer4BasePos + new Vector3(Mathf.Lerp(Layer4_Range.x,Layer4_Range.y,x),Mathf.Lerp(Layer4_Range.x*0.5f,Layer4_Range.y*0.5f,y),0);
		Layer5.position = layer5BasePos + new Vector3(Mathf.Lerp(Layer5_Range.x,Layer5_Range.y,x),Mathf.Lerp(Layer5_Range.x*0.5f,Layer5_Range.y*0.5f,y),0);
		Layer6.position = layer6BasePos + new Vector3(Mathf.Lerp(Layer6_Range.x,Layer6_Range.y,x),Mathf.Lerp(Layer6_Range.x*0.5f,Layer6_Range.y*0.5f,y),0);
				
		// People layers use the world origin as their base and the same range as their matching
		// scene layer, so people stay aligned with the scenery they walk on. Layer0 has no people
		// layer.
		layer1People.position = Vector3.zero + new Vector3(Mathf.Lerp(Layer1_Range.x,Layer1_Range.y,x),Mathf.Lerp(Layer1_Range.x*0.5f,Layer1_Range.y*0.5f,y),0);
		layer2People.position = Vector3.zero + new Vector3(Mathf.Lerp(Layer2_Range.x,Layer2_Range.y,x),Mathf.Lerp(Layer2_Range.x*0.5f,Layer2_Range.y*0.5f,y),0);
		layer3People.position = Vector3.zero + new Vector3(Mathf.Lerp(Layer3_Range.x,Layer3_Range.y,x),Mathf.Lerp(Layer3_Range.x*0.5f,Layer3_Range.y*0.5f,y),0);
		layer4People.position = Vector3.zero + new Vector3(Mathf.Lerp(Layer4_Range.x,Layer4_Range.y,x),Mathf.Lerp(Layer4_Range.x*0.5f,Layer4_Range.y*0.5f,y),0);
		layer5People.position = Vector3.zero + new Vector3(Mathf.Lerp(Layer5_Range.x,Layer5_Range.y,x),Mathf.Lerp(Layer5_Range.x*0.5f,Layer5_Range.y*0.5f,y),0);
		layer6People.position = Vector3.zero + new Vector3(Mathf.Lerp(Layer6_Range.x,Layer6_Range.y,x),Mathf.Lerp(Layer6_Range.x*0.5f,Layer6_Range.y*0.5f,y),0);
	}
}
