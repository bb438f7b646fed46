/*
 * Keeps a fixed pool of floating text labels that are created once as children and reused.
 * AddKicker claims the first hidden slot, jitters and scales it, and stores its options in that
 * slot's Hashtable. Update then moves every visible label up each frame and fades it out once its
 * start time passes, hiding it so the slot frees up. The textKickers and textData arrays run in
 * parallel by slot index. Start must fill the pool before Update or AddKicker run.
 */
using UnityEngine;
using System.Collections;



public class TextKickerGroup : MonoBehaviour
{
	/// <summary>
	/// Keys for each slot's Hashtable, read back by the casts below. SCROLL_SPEED is a float,
	/// PRESET_POSITION an int index into presetPositions, START_TIME a float and OFFSET_POSITION a
	/// Vector3.
	/// </summary>
	public enum Key { SCROLL_SPEED, PRESET_POSITION, START_TIME, OFFSET_POSITION };

	private static TextKickerGroup _instance;

	/// <summary>
	/// Sets the length of both parallel arrays and every loop bound, so at most 80 kickers show at
	/// once.
	/// </summary>
	static int MAX_KICKERS = 80;
	GameObject[] textKickers = new GameObject[MAX_KICKERS];
	Hashtable[] textData = new Hashtable[MAX_KICKERS];

	[SerializeField]
	public GameObject[] presetPositions = new GameObject[0];

	public static TextKickerGroup Instance { get { return _instance; } }
	
	/// <summary>
	/// Defaults are an upward scroll of 0.2 units per second and an alpha drop of 1.7 per second
	/// after a 0.1 s delay. Fading from 1 takes about 1/1.7 ≈ 0.59 s, so a label lives about 0.69
	/// s.
	/// </summary>
	private static float TEXT_SCROLL_SPEED = 0.2f;
	private static float TEXT_ALPHA_SPEED = 1.7f;
	private static float TEXT_ALPHA_DELAY = 0.1f;
	private float globalKickerScaleMultiplier = 1f;
	/// <summary>
	/// Half-width of the random jitter on each axis: a kicker asked for at x = 2 lands anywhere in
	/// 1.95 to 2.05.
	/// </summary>
	private float positionOffsetRange = 0.05f; 

	
	void Awake()
	{
		_instance = this;
	}
	
	
	void Start() 
	{
        for (int i = 0; i < MAX_KICKERS; ++i)
        {
			//Load Prefabs
			GameObject g = Resources.Load("Prefabs/TextKickerLabel") as GameObject;
			// A slot stays null if the prefab fails to load or has no UILabel.
			if (g != null)
			{
	            GameObject child = NGUITools.AddChild(gameObject, g);			
	            if (child != null)
				{	
					//copy over scale value of original prefab b/c AddChild will set it to 1
					child.transform.localScale = g.transform.localScale;
					
					UILabel label = child.GetComponent<UILabel>();
					if (label != null)
					{
		                label.text = string.Empty;
		                child.SetActive(false);
		                textKickers[i] = child;
					}
	            }
			}
        }
		
		// Read once here and applied to every scale passed into AddKicker.
		Rules.GameTuningData gameData = Rules.GameTuningData.Get();
		globalKickerScaleMultiplier = gameData.KickerGlobalScaleMultiplier;
	}
	
	
	public void Update() 
	{
		using(TalviNia.Benchmark.Start("TextKickerGroup:Update"))
		{
			for (int i = 0; i < MAX_KICKERS; ++i)
			{
				// AddKicker fills a slot's data before activating it, so every active slot has a
				// table here.
				if (textKickers[i].activeSelf == true)
				{
					Vector3 newPos = textKickers[i].transform.position;				
	
					
					float scrollSpeed = TEXT_SCROLL_SPEED;
					// The Hashtable indexer returns null for a missing key, so missing options
					// fall back to the defaults.
					object o = textData[i][Key.SCROLL_SPEED];
					if (o != null)
					{
						scrollSpeed = (float)o;
					}
					
					
					o = textData[i][Key.PRESET_POSITION];
					if (o != null)
					{
						// With a preset, the position is reset to the anchor every frame before
						// this frame's step is added. The label therefore follows the anchor and
						// does not drift upward.
						newPos = presetPositions[(int)o].transform.position;
					}						
					
					newPos.y += Time.deltaTime * scrollSpeed;
					textKickers[i].transform.position = newPos;
					
					float time = (float)textData[i][Key.START_TIME];			
					
					
					// Example: at 60 fps each frame takes about 0.028 off alpha, so a label
					// reaches 0 in about 36 frames and is hidden.
					if (Time.time >= time)
					{
						UILabel label = textKickers[i].GetComponent<UILabel>();
						Color fadeColor = label.color;
						fadeColor.a -= Time.deltaTime * TEXT_ALPHA_SPEED;
						label.color = fadeColor;
						
						if (label.color.a <= 0.0f)
						{
							textKickers[i].SetActive(false);
						}
					}
				}			
			}
		}
	}
	

	
	public void AddKicker(Vector3 pos, float scale, string text, Color color, Hashtable data = null)
	{
		using(TalviNia.Benchmark.Start("TextKickerGroup:AddKicker"))
		{
			scale *= globalKickerScaleMultiplier;
			
			int newIndex = -1;
			// Takes the first hidden slot. If all 80 are shown, newIndex stays -1 and the request
			// is dropped without notice.
			for (int i = 0; i < MAX_KICKERS; ++i)
			{			
				//Find an inactive kicker
				if (textKickers[i].activeSelf == false)
				{
					newIndex = i;
					break;
				}
			}
			
			if (newIndex >= 0)
			{		
				
					Vector3 globalKickerPosition = textKickers[newIndex].transform.position;
					globalKickerPosition.x = Random.Range(pos.x-positionOffsetRange,pos.x +positionOffsetRange);
					globalKickerPosition.y = Random.Range(pos.y-positionOffsetRange,pos.y +positionOffsetRange);
					globalKickerPosition.z = Random.Range(pos.z-positionOffsetRange,pos.z +positionOffsetRange);
					textKickers[newIndex].transform.position = globalKickerPosition;
					
					// After placing it in world space, local z is forced to 0 so the label sits on
					// its parent's plane while keeping the jittered x and y.
					Vector3 localKickerPosition = textKickers[newIndex].transform.localPosition;				
					localKickerPosition.x = textKickers[newIndex].transform.localPosition.x;
					localKickerPosition.y = textKickers[newIndex].transform.localPosition.y;				
					localKickerPosition.z = 0;	
					textKickers[newIndex].transform.localPosition = localKickerPosition;	
					
	
					Vector3 newScale = textKickers[newIndex].transform.localScale;
					newScale.x = scale;
					newScale.y = scale;
					newScale.z = 1;
					textKickers[newIndex].transform.localScale = newScale;	
					
							
					// The slot's table is created on first use and then reused; ClearAllKickers
					// nulls it, so it is created again afterwards.
					if(textData[newIndex] == null)
					{
						textData[newIndex] = new Hashtable();
					}
					
					
					//Reset the hashtable before using			
					textData[newIndex].Clear();
					
					
					if (data != null)
					{
						//Copy over the passed data values
						foreach (DictionaryEntry e in data)
						{
							// Entries are copied into the slot's own table. The caller should not
							// pass START_TIME, because the Add below would then find a duplicate
							// key and throw.
							textData[newIndex][e.Key] = e.Value;
						}	
					}
					
					//Check if there is any additional offset
					object o = textData[newIndex][Key.OFFSET_POSITION];
					if (o != null) 
					{
						// The offset is added in world space after the jitter and z flattening.
						Vector3 offsetPos = (Vector3)o;
						textKickers[newIndex].transform.position += offsetPos;
					}
									
					//Set the alpha fade delay		
					textData[newIndex].Add(Key.START_TIME, Time.time + TEXT_ALPHA_DELAY);
				
							
					UILabel label = textKickers[newIndex].GetComponent<UILabel>();
					label.text = text;
					
					// Alpha is forced to 1 whatever color is passed, since Update fades from
					// there.
					color.a = 1.0f;
					label.color = color;
					
					// Activation comes last, so Update never sees a slot that is only partly set
					// up.
					textKickers[newIndex].SetActive(true);			
			}

		}
	}
	
	public void ClearAllKickers()
	{
		using(TalviNia.Benchmark.Start("TextKickerGroup:ClearAllKickers"))
		{
			for (int i = 0; i < MAX_KICKERS; ++i)
			{
				// Hides every label and drops every data table, leaving all 80 slots free.
				textKickers[i].SetActive(false);
				textData[i] = null;
			}
		}
	}
}
